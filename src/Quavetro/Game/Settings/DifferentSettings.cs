/*
 * Assorted game-wide values stored in DifferentSettings.txt: costs, auto-pause and wind timing, a
 * resource robbery range, shop refresh and minimum damage values, horde period, a castle repair
 * coefficient and several effect names. Each field starts from the initializer value shown.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Common;
  using Engine.Storage;

  public class DifferentSettings: BaseSettings
  {
    public int WorldCost = 10000;
    public int Teleport2CastleCost = 5;
    public int Teleport2TownCost = 50;
    public int AutoPausePeriod = 1800;
    public int WindPauseMin = 240;
    public int WindPauseMax = 480;
    public int WindActiveMin = 10;
    public int WindActiveMax = 30;
    public RangeI ResourceRobbery = new RangeI(0, 30);
    public string WeakOnHungerEffectName = string.Empty;
    public string DroughtEffectName = string.Empty;
    public string DeathPenaltyEffectName = string.Empty;
    public string ThroneEffectName = string.Empty;
    public int ShopUpdatePeriod = 120;
    public string InvulAfterDeathEffect = string.Empty;
    public int MinDamagePercent = 10;
    public int HordePeriod = 7;
    public float CastleRepairCoef = 0.5f;

    public DifferentSettings()
    {
      FileName = "DifferentSettings.txt";
    }

    public override void ReadData(BlockReader reader)
    {
      // The stream order differs from the declaration order: ShopUpdatePeriod and MinDamagePercent
      // come right after ResourceRobbery, then the five effect names. A new field must go into
      // both methods at matching positions.
      reader.TryRead(out WorldCost);
      reader.TryRead(out Teleport2CastleCost);
      reader.TryRead(out Teleport2TownCost);
      reader.TryRead(out AutoPausePeriod);
      reader.TryRead(out WindPauseMin);
      reader.TryRead(out WindPauseMax);
      reader.TryRead(out WindActiveMin);
      reader.TryRead(out WindActiveMax);
      reader.TryRead(out ResourceRobbery);
      reader.TryRead(out ShopUpdatePeriod);
      reader.TryRead(out MinDamagePercent);
      reader.TryRead(out WeakOnHungerEffectName);
      reader.TryRead(out DroughtEffectName);
      reader.TryRead(out DeathPenaltyEffectName);
      reader.TryRead(out ThroneEffectName);
      reader.TryRead(out InvulAfterDeathEffect);
      // HordePeriod and CastleRepairCoef are read only while the block has data left, so blocks
      // that end after the effect names keep 7 and 0.5.
      if (!reader.Eob)
        reader.TryRead(out HordePeriod);
      if (!reader.Eob)
        reader.TryRead(out CastleRepairCoef);
    }

    public override void WriteData(BlockWriter writer)
    {
      // Mirrors the ReadData order and always writes the two trailing fields that the reader
      // treats as optional.
      writer.Write(WorldCost);
      writer.Write(Teleport2CastleCost);
      writer.Write(Teleport2TownCost);
      writer.Write(AutoPausePeriod);
      writer.Write(WindPauseMin);
      writer.Write(WindPauseMax);
      writer.Write(WindActiveMin);
      writer.Write(WindActiveMax);
      writer.Write(ResourceRobbery);
      writer.Write(ShopUpdatePeriod);
      writer.Write(MinDamagePercent);
      writer.Write(WeakOnHungerEffectName);
      writer.Write(DroughtEffectName);
      writer.Write(DeathPenaltyEffectName);
      writer.Write(ThroneEffectName);
      writer.Write(InvulAfterDeathEffect);
      writer.Write(HordePeriod);
      writer.Write(CastleRepairCoef);
    }
  }
}

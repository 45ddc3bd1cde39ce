/*
 * Holds the tuning values for a bee swarm: speed bounds, a swarm size range and an attack force.
 * ReadData and WriteData move them after the base block data, in one fixed order that both methods
 * must keep.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Common;
  using Engine.Storage;

  public class BeeSwarm : DataBlock
  {
    public float  MinSpeed               = 1.0f;
    public float  MaxSpeed               = 2.0f;
    public RangeI Count                  = new RangeI(2, 10);
    public int    AttackForce            = 10;

    /// <summary>
    /// Speeds and force use plain ReadFloat/ReadInt, while Count uses TryRead; the order must match
    /// WriteData exactly.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      MinSpeed = reader.ReadFloat();
      MaxSpeed = reader.ReadFloat();
      reader.TryRead(out Count);
      AttackForce = reader.ReadInt();
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(MinSpeed);
      writer.Write(MaxSpeed);
      writer.Write(Count);
      writer.Write(AttackForce);
    }
  }
}

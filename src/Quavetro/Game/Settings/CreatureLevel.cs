/*
 * Extends a characteristic list with an effect id, which ReadData and WriteData store after the
 * base list data.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Quavetro.Game.Rpgs;

  public class CreatureLevel : CharacteristicList
  {
    public string EffectId = "NULL";

    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      reader.TryRead(out EffectId);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(EffectId);
    }
  }
}

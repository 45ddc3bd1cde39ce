namespace Quavetro.Game.Settings
{
  using Engine.Storage;
  using System.IO;

  /// <summary>
  /// Holds dragon combat settings and a rebirth recipe, in two separate channels.
  /// </summary>
  public class Dragon : DataBlock
  {
    #region [.fields.]
    public float Speed;

    public int AttackPower;

    public float AttackRange;

    public float AttackHeight;

    public float AttackOffset;

    public int ChargeDuration;

    /// <summary>
    /// The recipe is stored only through Load and Save, after the base data; ReadData and WriteData
    /// leave it out.
    /// </summary>
    private readonly ItemRecipe mRebirthRecipe = new ItemRecipe();

    #endregion

    public Dragon() { }

    public ItemRecipe RebirthRecipe {
      get { return mRebirthRecipe; }
    }

    /// <summary>
    /// AttackOffset comes before AttackHeight here, the reverse of the field declaration order.
    /// WriteData uses the same order, and both methods must stay matched.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      Speed = reader.ReadFloat();
      AttackPower = reader.ReadInt();
      AttackRange = reader.ReadFloat();
      AttackOffset = reader.ReadFloat();
      AttackHeight = reader.ReadFloat();
      ChargeDuration = reader.ReadInt();
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(Speed);
      writer.Write(AttackPower);
      writer.Write(AttackRange);
      writer.Write(AttackOffset);
      writer.Write(AttackHeight);
      writer.Write(ChargeDuration);
    }
    #region [.fio.]

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      mRebirthRecipe.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      mRebirthRecipe.Save(theWriter);
    }
    #endregion
  }
}

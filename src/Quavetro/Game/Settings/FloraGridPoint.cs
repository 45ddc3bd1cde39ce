/*
 * Stores a plant placement point on a location, with its identifier and 2D position, which are
 * serialized in the order id then position. The id can be set only through the explicit IOwnerId
 * interface, and a static comparison orders points by x.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Common;
  using Engine.Storage;
  using UnityEngine;

  /// <summary>
  /// Точка для размещения растения. Каждый экземпляр собержит координааты
  /// точки на локации, а также идентификатор точки.
  /// </summary>
  public class FloraGridPoint : DataBlock, IOwnerId<uint>
  {
    #region [.fields.]
    private uint mId;
    public Vector2 Position;
    #endregion

    #region [.service.]

    /// <summary>
    /// Because this is an explicit implementation, only code holding the interface can assign the
    /// id; the public Id property is read-only.
    /// </summary>
    uint IOwnerId<uint>.Id {
      get { return mId; }
      set { mId = value; }
    }

    public const uint InvalidId = uint.MaxValue;

    public uint Id {
      get { return mId; }
    }
    #endregion

    public FloraGridPoint() { Position = Vector2.zero; }

    #region [.override's.]

    public override void ReadData(BlockReader reader)
    {
      // Fields are read in the same order WriteData writes them.
      reader.TryRead(out mId);
      reader.TryRead(out Position);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(Id);
      writer.Write(Position);
    }

    public static int ComparisonPositionX(FloraGridPoint theLeft, FloraGridPoint theRight)
    {
      // A null argument sorts before any point, and two nulls compare equal. Two points with x
      // values 3 and 5 return a negative result.
      if (ReferenceEquals(theLeft, theRight))
        return 0;
      if (ReferenceEquals(theRight, null))
        return 1;
      if (ReferenceEquals(theLeft, null))
        return -1;
      return theLeft.Position.x.CompareTo(theRight.Position.x);
    }
    #endregion
  }
}

/*
 * Numeric codes for dungeon tiles and their contents: BlockType for terrain pieces, EntityType for
 * placed objects with range markers for cracks, sigils and chests, and small enums for ore, patch
 * and rock kinds.
 */
namespace Quavetro.Game.Dungeons
{
    /// <summary>
    /// Values run from 100 to 130 but are not contiguous: 105 and 115 have no name and Wall2 (119)
    /// is listed out of order, so they cannot be looped over as a plain range.
    /// </summary>
    public enum BlockType
    {
        FloorBegin0 = 100,
        BumpyFloor0 = 101,
        Floor = 102,
        FloorEnd1 = 103,
        Ceiling = 104,
        FloorEnd0 = 106,
        FloorBegin1 = 107,
        FloorEnd2 = 108,
        FloorBegin2 = 109,
        BumpyFloorEnd = 110,
        BumpyFloorBegin = 111,
        BumpyFloor1 = 112,
        CeilingBegin = 113,
        Wall0 = 114,
        Wall1 = 116,
        Wall2 = 119,
        LeftCaveCeiling = 117,
        CeilingEnd = 118,
        CaveFloor = 120,
        CaveBumpyFloor = 121,
        LeftCaveArc = 122,
        RightCaveArc = 123,
        RightCaveCeiling = 124,
        LeftCaveFloor = 125,
        RightCaveFloor = 126,
        LeftFloor = 127,
        RightFloor = 128,
        FloorEnd3 = 129,
        FloorBegin3 = 130,
    }

    public enum EntityType
    {
        None = 0,
        Floor = 1,
        BumpyFloor = 2,
        CaveFloor = 3,
        StartDoor = 4,
        Doorway = 5,
        FirstCrack = 6,
        /// <summary>
        /// Seed1 and Seed3 alias the first and third cracks, and LastCrack equals ThirdCrack, so
        /// the cracks are tiles 6..8 inclusive.
        /// </summary>
        Seed1 = FirstCrack,
        SecondCrack = 7,
        ThirdCrack = 8,
        Seed3 = ThirdCrack,
        LastCrack = 8,
        BigDoorLeft = 11,
        BigDoorRight = 12,
        CraftDoor = 13,
        FloorBegin = 20,
        FloorEnd = 21,
        // Sigil stones are the tiles 31..55 (Sigil1/Crystal1 .. SigilLast - 1).
        FirstSigil = 31,
        Sigil1 = FirstSigil,
        Crystal1 = FirstSigil,
        /// <summary>
        /// EndSigil, SigilLast and SigilTower all equal 56, one past the last sigil stone, so tile
        /// 56 is the tower rather than a sigil.
        /// </summary>
        EndSigil = 56,
        SigilLast = EndSigil,
        SigilTower = EndSigil,
        Lamp = 92,
        // Offset of the sigil item ids: the sigil tile t gives the item "ID_" + (Necklace + t), ID_900..ID_924.
        Necklace = 869,
        // Chests are the tiles 201..214 (Chest1 .. ChestLast - 1).
        ChestBegin = 201,
        Chest1 = ChestBegin,
        /// <summary>
        /// ChestEnd (214) is the last chest tile itself, while ChestLast (215) is one past it.
        /// </summary>
        ChestEnd = 214,
        ChestLast = 215,
        Portal = 220,
    }

    public enum OreType
    {
        None,
        Coal,
        Copper,
        Iron,
        Silver,
        Titanium,
        Gold,
        Count
    }

    public enum PatchType: byte
    {
        None = 0,
        Patch1 = 1,
        Patch2 = 2,
        Patch3 = 3,
        Count = 4
    }

    public enum RockType
    {
        Empty        = 0,
        Wall         = 1,
        LeftEdge     = 3,
        RightEdge    = 4,
    }
}

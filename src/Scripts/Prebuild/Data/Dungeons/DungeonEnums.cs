namespace Quavetro.Game.Dungeons
{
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
        SecondCrack = 7,
        ThirdCrack = 8,
        LastCrack = 8,
        CraftDoor = 13,
        FloorBegin = 20,
        FloorEnd = 21,
        FirstSigil = 31,
        EndSigil = 56,
        Lamp = 92,
        ChestBegin = 201,
        ChestEnd = 214,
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

namespace Quavetro.Game.Buildings
{
    public enum WorkshopType
    {
        Alchemy,
        Joinery,
        Kitchen,
        Smithy
    }

    public enum BuildingType
    {
        None = -1,
        GreenHouse,
        ChickenCoop,
        SheepFold,
        Mill
    }

    public enum CastlePartMaterial
    {
        None = -1,
        Wood,
        Clay,
        Stone,
        Count,
    }

    public enum CastlePartPlace
    {
        Unknown = -1,
        Citadel = 0,
        LeftWall,
        RightWall,
        LeftTower,
        RightTower,
        Count,
        Length = Count,
        Door = Count, // the door is no separate part: the parts before it are all the parts
    }

    public enum CastlePartType : sbyte
    {
        Unknown = -1,
        Citadel = 0,
        Wall,
        Tower,
        Count,
    }

    public enum BuildingSide
    {
        Left = 0,
        Right,
        Count,
        Player = Left, // the side of the player's own (not mirrored) prefabs
    }

    public enum BuildingSlot
    {
        Source = 0,
        Product,
        Count
    }
}

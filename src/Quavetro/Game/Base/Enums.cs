/*
 * Fade modes, door ids, lands and scene locations; Land and Location reserve ushort.MaxValue
 * (65535) as Unknown and start their real members at 0.
 */
namespace Quavetro.Game.Base
{
    public enum FaderMode
    {
        None,
        FadeIn,
        FadeOut,
    }

    public enum GameDoorID
    {
        Default,
        Shtolnya,
        Castle,
        DungeonRight,
        DungeonLeft,

        WitchCave,
        Grave,
        OldPortal,
        Altar,
        Arena,
        Shop,
        UpperWorld,
        Dungeon,
    }

    public enum Land
    {
        /// <summary>
        /// Land.Count is 5, counting Siberia through Town, and a loop from 0 up to Count never
        /// reaches Unknown.
        /// </summary>
        Unknown = ushort.MaxValue,
        Siberia = 0,
        Stone,
        Swamp,
        Forest,
        Town,
        Count
    }

    public enum Location
    {
        Unknown =  ushort.MaxValue,


        DEV = 0,
        Logo,
        MainMenu,
        MainMap,
        Town,
        Arena,
        Altar,
        Shop,

        /// <summary>
        /// Siberia through Forest take 8 to 11, each its Land value plus 8; for example, Swamp is 2
        /// as a Land and 10 as a Location.
        /// </summary>
        Siberia,
        Stone,
        Swamp,
        Forest,
        /// <summary>
        /// The workshop, witchcave, grave and old portal blocks keep the Land order, so
        /// WorkshopStone is 16 + 1 = 17 and GraveSwamp is 48 + 2 = 50.
        /// </summary>
        WorkshopSiberia = 16,
        WorkshopStone = 17,
        WorkshopSwamp = 18,
        WorkshopForest = 19,
        /// <summary>
        /// The LD, RD and CD entries do not keep one order per land: Siberia and Swamp go LD, RD,
        /// CD, Stone goes LD, CD, RD, and Forest goes RD, LD, CD.
        /// </summary>
        LDSiberia = 32,
        RDSiberia = 33,
        CDSiberia = 34,
        LDSwamp = 35,
        RDSwamp = 36,
        CDSwamp = 37,
        LDStone = 38,
        CDStone = 39,
        RDStone = 40,
        RDForest = 41,
        LDForest =42,
        CDForest = 43,
        WitchcaveSiberia = 44,
        WitchcaveStone = 45,
        WitchcaveSwamp = 46,
        WitchcaveForest = 47,
        GraveSiberia = 48,
        GraveStone = 49,
        GraveSwamp = 50,
        GraveForest = 51,
        OldportalSiberia = 52,
        OldportalStone = 53,
        OldportalSwamp = 54,
        OldportalForest = 55,
        Asgard = 56
    }
}

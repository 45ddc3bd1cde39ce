/*
 * Actor classes, with Undefined at -1 ahead of the real classes and a trailing Count.
 */
namespace Quavetro.Game.Actors
{
    public enum ActorClass
    {
        Undefined = -1,
        Warrior = 0,
        Valkyrie,
        Berserk,
        Shaman,
        /// <summary>
        /// Count is 4, the number of real classes, because Warrior starts at 0.
        /// </summary>
        Count,
    }
}

/*
 * Player and Bot take 0 and 1, the same values as the like-named ActorDataType members.
 */
namespace Quavetro.Game.Actors
{
    public enum ActorType
    {
        Player,
        Bot
    }
}

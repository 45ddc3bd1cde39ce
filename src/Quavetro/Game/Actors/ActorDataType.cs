/*
 * Three kinds of actor data, numbered 0 to 2.
 */
namespace Quavetro.Game.Actors
{
    public enum ActorDataType
    {
        Player,
        Bot,
        Multiplayer,
    }
}

/*
 * Player-specific mover type with no members of its own; all behaviour comes from ActorMover.
 */
using Quavetro.Game.Actors;

namespace Quavetro.Game.Players
{
    public class PlayerMover: ActorMover
    {
    }
}

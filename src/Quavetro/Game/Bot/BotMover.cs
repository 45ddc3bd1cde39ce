/*
 * Bot-specific subclass of ActorMover that adds nothing; all movement comes from the base class.
 */
using UnityEngine;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Bot
{
    public class BotMover : ActorMover
    {

    }
}

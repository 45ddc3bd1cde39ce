using Quavetro.Game.Base;
using Quavetro.Game.Players;

namespace Quavetro.Game.Dungeons
{
    /// <summary>Точка для получения ресурсов на этаже данжа</summary>
    public class FloorDigTrigger : InteractiveElement
    {
        /// <summary>Насколько сильно плохо себя будет чувствовать игрок, после того, как раскопает точку</summary>
        public int health;

        /// <summary>Действие, вызываемое, когда игрок будет перед точкой</summary>
        protected override void OnAction()
        {
            // The player's MakeBehaviour handles the interaction; this trigger only passes its own
            // game object to it.
            var player = Kernel.GameSession.Actors.Player;
            player.Behaviour.Controller.GetBehaviour<MakeBehaviour>().Interact(gameObject);
        }
    }
}

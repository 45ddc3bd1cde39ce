/*
 * Shows a raven that is a child of this trigger area when the local player enters it on land they
 * own, in daytime, and the raven has a task. On exit the raven flies out unless it still has a
 * task. In multiplayer, Update also brings a hidden raven in when the multiplayer layer reports it
 * visible for the current land. When the raven flies in on entry, the multiplayer layer is told
 * through HideRaven(true).
 */
using UnityEngine;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Players;
using Quavetro.Game.Actors;
using Engine.UI.Forms;
using UnityEngine.UI;
using Quavetro.Game.Base;

namespace Quavetro.Game.Entities
{
[RequireComponent(typeof(Collider2D))]
public class RavenStickBehaviour : TriggerArea
{

    /// <summary>
    /// Found once in Start; if no child raven exists this stays null and every handler leaves it
    /// alone.
    /// </summary>
    private RavenBehaviour raven;


    public RavenBehaviour RavenView
    {
        get { return raven; }
    }

    // Use this for initialization
    void Start()
    {
        // Passing true also searches inactive children, so a raven whose object starts disabled is
        // still found.
        raven = gameObject.GetComponentInChildren<RavenBehaviour>(true);

    }

    void Update()
    {
        // Checked every frame, so FlyIn is requested again on each frame in which the raven is
        // still hidden while multiplayer reports it visible.
        if (Kernel.GameSession.IsMultiplayer && raven != null && raven.IsHidden &&
                Kernel.Multiplayers.IsRavenVisible(Locations.GetLand(Kernel.SceneLoader.location)))
        {
            raven.SetState(RavenBehaviour.State.FlyIn);
        }
    }

    /// <summary>
    /// Raises the trigger enter2 d event.
    /// </summary>
    /// <param name="collider">Collider.</param>
    public override void OnTriggerEnter2D(Collider2D collider)
    {
        base.OnTriggerEnter2D(collider);

        ActorBehaviour actor = collider.gameObject.GetComponentInChildren<ActorBehaviour>();
        // Only the local player's own actor on land the player owns can call the raven; other
        // actors and visitors are ignored.
        if (actor != null && actor.Actor == Kernel.GameSession.Actors.Player &&
            Kernel.GameSession.Actors.Player.OwnsLand(Locations.GetLand(Kernel.SceneLoader.location)))
        {
            if (raven == null || raven.IsVisible || Kernel.GameSession.GameTimer.IsDaytime == false)
            {
                return;
            }

            if (!raven.HasTask())
            {
                return;
            }

            // The raven faces left when this area lies right of the actor, e.g. area x 5 and actor
            // x 3 gives true.
            raven.IsFacingLeft = this.gameObject.transform.position.x > actor.Position.x;

            raven.SetState(RavenBehaviour.State.FlyIn);

            if (Kernel.GameSession.IsMultiplayer)
            {
                Kernel.Multiplayers.HideRaven(true);
            }


        }

    }
    public override void OnTriggerExit2D(Collider2D theCollider)
    {
        base.OnTriggerExit2D(theCollider);
        // Exit does not check which collider left, so any collider leaving can send a shown,
        // task-free raven out.
        if (raven == null || raven.IsVisible == false)
        {
            return;
        }

        if (raven.HasTask())
            return;

        raven.SetState(RavenBehaviour.State.FlyOut);

    }

}
}

using UnityEngine;
using Quavetro.Game.Base;

namespace Quavetro.Game.Entities
{
[RequireComponent(typeof(Collider2D))]
public class TeleportArea : TriggerArea
{
    protected SceneLoader mLoader;

    /// <summary>
    /// Location to teleported (player goes to at this moment).
    /// </summary>
    [Engine.Attributes.FieldName("Location")]
    [SerializeField]
    protected Location mLocation = Location.Unknown;

    public  Location    Location
    {
        get
        {
            return mLocation;
        }
        set
        {
            mLocation = value;
        }
    }

    public TeleportArea()
    {
        // Resolved in the constructor; if this yields null, entering the area never switches
        // scenes.
        mLoader = Engine.DContainer.Resolve<SceneLoader>();
    }

    /// <summary>
    /// Raises the trigger enter2 d event.
    /// </summary>
    /// <param name="collider">Collider.</param>
    public override void OnTriggerEnter2D(Collider2D theCollider)
    {
        base.OnTriggerEnter2D(theCollider);

        if (mLoader != null)
        {
            // No check here on which collider entered; every enter reaching this point switches to
            // mLocation.
            mLoader.SwitchToScene(mLocation);
        }

    }

}

}

/*
 * Runs a safe in the scene. Pressing the valve works only for the owner of the current land: it
 * plays a sound, turns the valve over rotateTime and fades in the door sprite over openTime. It
 * then enables the door collider and opens the chest form, going through MultiplayerManager in
 * multiplayer. Closing the form, or clicking the open door, hides the door, re-enables the valve
 * and resets its angle. Awake resolves services and calls Initialize, which binds the chest for
 * this location and subscribes to its CloseEvent; OnDestroy removes that subscription.
 */
using UnityEngine;
using System.Collections;
using System;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.Utils;
using Engine.UI;
using Quavetro.Game.UI.Forms;
using FormsEvent = Engine.UI.Forms.Form.EventHandler;

namespace Quavetro.Game
{

public class SafeRoom : MonoBehaviour
{
    /// <summary>
    /// Awake and the door methods expect this object to carry both a Collider2D and an
    /// InteractiveElement.
    /// </summary>
    public Transform valve;
    /// <summary>
    /// Its alpha shows the door state: 0 when closed, 255 when open.
    /// </summary>
    public SpriteRenderer dour;
    /// <summary>
    /// Seconds the valve takes to turn ROTATE_ANGLE degrees; openTime is the seconds the door fade
    /// takes.
    /// </summary>
    public float rotateTime;
    public float openTime;

    /// <summary>
    /// Name of chest form to make unique within the scene.
    /// </summary>
    public string FormName
    {
        // Reads mChest, so it needs Initialize to have found a chest.
        get { return string.Format("Chest_{0}", mChest.Id); }
    }

    public Chest Chest
    {
        get { return mChest; }
    }

    [SerializeField, Engine.Attributes.FieldName("ChestId")]
    private ushort mChestId = 65535;

    protected FormManager mForms = null;
    protected IGameSession mGameSession = null;
    protected MultiplayerManager mMultiplayer = null;
    protected GameBalance mGameBalance = null;
    private Chest mChest;
    Storage mChestStorage = null;
    private const int ROTATE_ANGLE = 150;

    private bool endRotate;

    public Transform objDour;
    public InteractiveElement valveScript;

    private void Awake()
    {
        mForms = Engine.DContainer.Resolve<FormManager>();
        mGameSession = Engine.DContainer.Resolve<IGameSession>();
        mMultiplayer = Engine.DContainer.Resolve<MultiplayerManager>();
        mGameBalance = Engine.DContainer.Resolve<GameBalance>();

        // Initialize reads mGameSession, so it has to run after the resolves above.
        Initialize();

        // The door collider starts off so a closed door can't be clicked; DoorOpen turns it on.
        var objCollider = objDour.GetComponent<Collider2D>();
        objCollider.enabled = false;
        var objInteractive = objDour.GetComponent<InteractiveElement>();
        // Clicking the open door closes both the chest form and the door.
        objInteractive.PostAction = delegate
        {
            CloseAll();
            return true;
        };

        valveScript = valve.GetComponent<InteractiveElement>();
        valveScript.PostAction = PressValve;
        valveScript.PlayerTurnIsRequired = true;
    }

    protected void OnDestroy()
    {
        mForms = null;
        mGameSession = null;
        mMultiplayer = null;
        mGameBalance = null;

        valveScript = null;

        // Removes the handler added in Initialize so the chest stops calling into this destroyed
        // object.
        if (mChest != null)
        {
            mChest.CloseEvent -= OnCloseSafe;
        }
    }

    public void Initialize()
    {
        if (mGameSession != null)
        {
            // The chest is found by the current scene location and the serialized id; if none
            // matches, mChest stays null and PressValve refuses.
            mChest = mGameSession.Chests.GetChest(Kernel.SceneLoader.location, mChestId);
            if (mChest != null)
            {
                mChestStorage = mChest.Storage;
                mChest.CloseEvent += OnCloseSafe;
            }
        }
    }

    private void OpenChest()
    {
        SimpleAction openAction = () =>
        {
            UI.Forms.ChestsForm.Show(FormName, mGameSession.Actors.Player, OnChestFormActivate, OnChestFormDeactivate);
        };

        // In multiplayer, OnChestOpen receives both the show action and CloseDour; a local chest
        // shows its form at once.
        if (mGameSession.IsMultiplayer && mChest.Id != 65535)
        {
            mMultiplayer.OnChestOpen(mChest.Id, openAction, CloseDour);
        }
        else
        {
            openAction();
        }
    }

    private void CloseChest()
    {
        if (mForms != null)
        {
            mForms.Deactivate(FormName);
        }
    }

    /// <summary>
    /// Closes safe. Action from Chest should be triggered only when storage closed during multiplayer.
    /// </summary>
    /// <param name="theChest">The chest.</param>
    private void OnCloseSafe(Chest theChest)
    {
        if (theChest == null || mChest == null)
        {
            return;
        }

        Debug.Log("OnCloseSafe " + theChest.Closed);
        // Chest.Closed decides the visuals: closed hides the door and re-arms the valve, open
        // shows the door fully.
        if (theChest.Closed)
        {
            CloseDour();
        }
        else
        {
            DoorOpen();
        }

        if (mGameSession != null && mGameSession.IsMultiplayer)
        {
            mMultiplayer.OnChestClose(theChest);
        }
    }

    private void OnChestFormActivate(Engine.UI.Forms.Form theForm)
    {
        var form = theForm as UI.Forms.ChestsForm;
        if (form == null)
        {
            return;
        }

        // Binds the form to this chest and marks it open; moving the player then deactivates the
        // form.
        form.Chest = mChest;
        mChest.Closed = false;

        if (mGameSession != null)
        {
            mGameSession.DeactivateFormOnPlayerMovement(form.gameObject);
        }
    }

    private void OnChestFormDeactivate(Engine.UI.Forms.Form theForm)
    {
        // Closing the form resets the door, marks the chest closed and notifies multiplayer
        // without a chest argument.
        CloseDour();
        mChest.Closed = true;
        if (mGameSession.IsMultiplayer)
        {
            mMultiplayer.OnChestClose();
        }
    }

    public bool PressValve()
    {
        // All three come from Awake and Initialize; without them the press is refused.
        if (mChest == null || mForms == null || mChestStorage == null)
        {
            return false;
        }

        // Only the owner of the current land can open the safe; anyone else gets false.
        if (mGameSession.Actors.Player.OwnsLand(Locations.GetLand(Kernel.SceneLoader.location)))
        {
            return OpenDour();
        }
        else
        {
            return false;
        }
    }

    public bool OpenDour()
    {
        Kernel.SoundManager.Play("safe_open", false, 1.0f, transform, false);
        StartCoroutine(RotateValve());
        // The valve collider is off during the animation so it can't be pressed again mid-turn.
        valve.GetComponent<Collider2D>().enabled = false;
        return true;
    }

    private void CloseAll()
    {
        CloseChest();
        CloseDour();
    }

    private void CloseDour()
    {
        dour.color = new Color32(255, 255, 255, 0);
        

        objDour.GetComponent<Collider2D>().enabled = false;
        var valveCollider = valve.GetComponent<Collider2D>();
        valveCollider.enabled = true;

        // Puts the valve back at 2 degrees, below ROTATE_ANGLE, ready for the next turn.
        valve.eulerAngles = new Vector3(0, 0, 2);

    }

    private void CloseWindow()
    {
        var valveCollider = valve.GetComponent<Collider2D>();
        valveCollider.enabled = true;
    }

    IEnumerator RotateValve()
    {
        endRotate = false;

        while (true)
        {
            // Each frame turns ROTATE_ANGLE * deltaTime / rotateTime; e.g. rotateTime 1.5 at
            // deltaTime 0.02 gives 150 / 75 = 2 degrees per frame.
            float step = ROTATE_ANGLE / (rotateTime / Time.deltaTime);
            valve.eulerAngles += new Vector3(0, 0, step);
            if (valve.eulerAngles.z >= ROTATE_ANGLE)
                endRotate = true;
            yield return new WaitForEndOfFrame();
            // Tested after the yield, so the final angle is drawn for one frame before the fade
            // begins.
            if (endRotate)
            {
                StartCoroutine(Open());
                yield break;
            }

        }
    }

    IEnumerator Open()
    {
        float alpha = 0;
        while (alpha < 255f)
        {
            // Same scheme for alpha: openTime 0.5 at deltaTime 0.02 gives 255 / 25 = 10.2 per
            // frame, and the last step clamps to 255 so the loop ends fully opaque.
            float step = 255f / (openTime / Time.deltaTime);
            if (alpha < 255.0f - step)
            {
                alpha += step;
            }
            else
            {
                alpha = 255;
            }

            dour.color = new Color32(255, 255, 255, (byte)alpha);
            yield return new WaitForEndOfFrame();
        }

        // The door is made fully visible and clickable before the chest form opens.
        DoorOpen();
       OpenChest();
        

    }

    private void DoorOpen()
    {
        Debug.Log("Safe door open");
        if (valve == null)
        {
            return;
        }

        Collider2D valveCollider = valve.GetComponent<Collider2D>();
        if (valveCollider != null)
        {
            valveCollider.enabled = false;
        }
        dour.color = new Color32(255, 255, 255, 255);

        objDour.GetComponent<Collider2D>().enabled = true;
    }

}

}

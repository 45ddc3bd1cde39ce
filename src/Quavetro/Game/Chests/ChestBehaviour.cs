/*
 * Links a scene chest object to a session Chest found by location and id, and opens that chest's
 * form when the player presses it. Awake resolves the services and sets PressChest as the object's
 * press action. Start then binds the chest if it is not bound yet and shows the object only for a
 * created chest. PressChest toggles the form, going through the multiplayer manager when the
 * session is multiplayer. The form's activate and deactivate callbacks keep isChestOpen and the
 * chests' Closed flags in step, and OnCloseChest reflects Closed onto the object's sprite.
 */
using UnityEngine;

using Engine;
using Engine.Attributes;
using Engine.UI;


using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Players;
using Quavetro.Game.Storages;
using Quavetro.Game.Actors;
using Quavetro.Game.Utils;
using Engine.UI.Forms;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Chests
{
  #region class ChestBehaviour

  public class ChestBehaviour:
    MonoBehaviour
  {
    #region variables

    /// <summary>
    /// Serialized id passed to GetChest when Start binds the chest; it stays at ushort.MaxValue
    /// until the inspector or Initialize sets it.
    /// </summary>
    [FieldName("ChestId")]
    [SerializeField]
    protected ushort mChestId = ushort.MaxValue;
    /// <summary>
    /// Its press action is PressChest, it needs the player to turn first, and it is active only
    /// while the bound chest is Created.
    /// </summary>
    public ChestObject chest = null;

    protected Chest mChest = null;
    protected Storage mChestStorage = null;

    protected Location mLocation = Location.Unknown;
    #endregion

    #region managers & data

    protected SceneLoader SceneLoader { get; private set; }
    protected FormManager Forms = null;
    protected IGameSession GameSession = null;
    protected MultiplayerManager Multiplayers = null;
    protected GameBalance GameBalance = null;
    #endregion

    #region properties

    /// <summary>
    /// For chest id 3 this gives "Chest_3". The same name opens the form in PressChest and closes
    /// it again, so the two always match. mChest must be bound before this is read.
    /// </summary>
    public string FormName => string.Format(@"Chest_{0}", mChest.Id);

    public ushort ChestId => mChestId;
    public Chest Chest => mChest;
    public Storage ChestStorage => mChestStorage;
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Resolving the services here, before Start, lets subclasses such as ChestPlace use
    /// GameBalance in their own Awake.
    /// </summary>
    protected virtual void Awake()
    {
      Forms = DContainer.Resolve<FormManager>();
      GameSession = DContainer.Resolve<IGameSession>();
      Multiplayers = DContainer.Resolve<MultiplayerManager>();
      GameBalance = DContainer.Resolve<GameBalance>();
      SceneLoader = DContainer.Resolve<SceneLoader>();

      if (chest != null)
      {
        chest.PostAction = PressChest;
        chest.PlayerTurnIsRequired = true;
      }
    }

    /// <summary>
    /// ChestPlace binds the chest before it calls this method. A chest that is already bound skips
    /// the second Initialize, so OnCloseChest is not subscribed twice.
    /// </summary>
    protected virtual void Start()
    {
      // a scene's chest (a workshop's) is bound by its own id, as a chest place is
      if (mChest == null) Initialize(SceneLoader.location, mChestId);
      UpdateState();
    }

    protected virtual void OnDestroy()
    {
      Forms = null;
      GameSession = null;
      Multiplayers = null;
      GameBalance = null;      
    }
    #endregion

    #region functions

    /// <summary>
    /// The id and location are stored even when there is no session. mChest stays null when the
    /// lookup finds nothing. Each call that finds a chest adds another OnCloseChest handler.
    /// </summary>
    public void Initialize(Location theLocation, ushort theChesId)
    {
      mChestId = theChesId;
      mLocation = theLocation;

      if (GameSession != null) 
      {
        mChest = GameSession.Chests.GetChest(mLocation, theChesId);
        if (mChest != null)
        {
          mChestStorage = mChest.Storage;
          mChest.CloseEvent += OnCloseChest;
        }
      }
    }

    /// <summary>
    /// The object is hidden when no chest is bound or when the bound chest is not Created yet.
    /// </summary>
    public void UpdateState()
    {
      if (chest != null)
      {
        chest.gameObject.SetActive((mChest != null) && mChest.Created);
      }
    }

    #region new chest functions

    /// <summary>
    /// A closed chest gets the closed sprite and sound, and an open one gets the open sprite. In
    /// multiplayer the chest is also passed on to the multiplayer manager.
    /// </summary>
    private void OnCloseChest(Chest theChest)
    {
      if ((theChest == null) || (chest == null)) return;

      if (theChest.Closed)
      {
        chest.Hide();
      }
      else
      {
        chest.Show();
      }

      if (GM.IsMultiplayer()) Multiplayers.OnChestClose(theChest);
    }

    /// <summary>
    /// Becomes true in OnChestFormActivate and false in OnChestFormDeactivate. PressChest reads it
    /// to decide between closing and opening.
    /// </summary>
    private bool isChestOpen = false;

    /// <summary>
    /// Returns false only when something is missing or the chest is Locked. Otherwise it returns
    /// true, even when it only logs a message. A second press while the form is up closes the form.
    /// An open sprite without a form of its own means another player is using the chest. In
    /// multiplayer the open action is handed to the manager with the storage id, so the form
    /// appears only when the manager runs that action.
    /// </summary>
    private bool PressChest()
    {
      if ((mChest == null) || (Forms == null) || 
        (chest == null) || (mChest.Storage == null) || mChest.Locked)
          return false;
  
      if (isChestOpen)
      {
        Forms.Deactivate(FormName);
      }
      else
      {
        if (chest.IsOpen)
        {
          GameForm.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer, null);
        }
        else
        {
          Storage s = mChest.Storage;

          SimpleAction openChestAction = new SimpleAction(() =>
          {
            ChestsForm.Show(FormName, GameSession.Actors.Player, OnChestFormActivate, OnChestFormDeactivate);
          });

          if (GameSession.IsMultiplayer)
          {
            Multiplayers.OnChestOpen(s.Id, openChestAction, null);
          }
          else
          {
            openChestAction.Invoke();
          }
        }
      }

      return true;
    }

    /// <summary>
    /// When the form switches chests, the newly chosen chest is marked open and the one left behind
    /// is marked closed.
    /// </summary>
    private void OnChestSelected(ChestsForm form, Chest theChest, Chest thePrevChest)
    {
      if (form == null) return;

      if (theChest != null)
        theChest.Closed = false;

      if (thePrevChest != null)
        thePrevChest.Closed = true;
    }

    /// <summary>
    /// This subscription is undone in OnChestFormDeactivate. Marking the chest open here is what
    /// flips the sprite through OnCloseChest.
    /// </summary>
    private void OnChestFormActivate(Form theForm)
    {
      var form = theForm as ChestsForm;
      if (form == null) return;

      form.OnSelectChest += OnChestSelected;
      form.Chest = mChest;
      mChest.Closed = false;

      isChestOpen = true;

      if (GameSession != null)
        GameSession.DeactivateFormOnPlayerMovement(form.gameObject);
    }

    /// <summary>
    /// Both the form's current chest and this behaviour's chest are closed, because selection may
    /// have moved the form to another chest. The player is then turned back, and in multiplayer the
    /// close is reported.
    /// </summary>
    private void OnChestFormDeactivate(Form theForm)
    {
      var form = theForm as ChestsForm;
      if (form != null)
      {
        form.OnSelectChest -= OnChestSelected;
        if (form.Chest != null)
          form.Chest.Closed = true;
      }

      if (mChest != null)
        mChest.Closed = true;

      isChestOpen = false;

      if (GameSession != null)
      {
        var player = GameSession.Actors.Player;
        if (player != null)
        {
          var b = player.GetBehaviour<TurnBehaviour>();
          if (b != null) b.TurnBack(null);
        }

        if (GameSession.IsMultiplayer)
        {
          Multiplayers.OnChestClose();
        }
      }
    }
    #endregion

    #endregion
  }

  #endregion
}

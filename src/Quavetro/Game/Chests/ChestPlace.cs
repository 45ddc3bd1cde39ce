/*
 * A chest spot that must be crafted before it can be used. While the chest is not Created, a craft
 * pointer is shown. Pressing the pointer opens a build form with the recipe. Confirming the form
 * starts a timed craft, and Craft removes the recipe items, grants experience, marks the chest
 * Created and reports the craft in multiplayer. OnCreateChest and Update then swap the pointer for
 * the chest.
 */
using UnityEngine;


using Engine;
using Engine.Common;

using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Items;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Engine.UI.Forms;
using Quavetro.Game.Storages;

namespace Quavetro.Game.Chests
{
  #region class ChestPlace

  public class ChestPlace: ChestBehaviour
  {
    public ActiveElement craftPointer = null;
    public string recipeID;

    private ItemRecipe recipe;
    
    protected override void Awake()
    {
      base.Awake();

      if (craftPointer != null)
      {
        craftPointer.PostAction = PressBuildChest;
        craftPointer.PlayerTurnIsRequired = true;
      }

      if (!string.IsNullOrEmpty(recipeID))
      {
        // Runs after base.Awake, which resolved GameBalance. An empty recipeID leaves recipe null.
        recipe = GameBalance.Recipes[recipeID];
      }
    }

    protected override void Start()
    {      
      // Binding before base.Start makes the base skip its own Initialize when a chest is found.
      Initialize(SceneLoader.location, mChestId);      

      base.Start();

      if (mChest != null)
      {
        mChest.CreateEvent += OnCreateChest;
      }

      if (craftPointer != null)
      {
        craftPointer.gameObject.SetActive(
          (mChest == null) || (mChest.Created == false));
      }
    }

    private void OnCreateChest(Chest theChest)
    {
      if (theChest != null && craftPointer != null)
      {
        craftPointer.gameObject.SetActive(!theChest.Created);
        chest.gameObject.SetActive(theChest.Created);
      }
    }

    /// <summary>
    /// Swaps the pointer for the chest whenever Created is true but the pointer is still active,
    /// even if OnCreateChest never ran.
    /// </summary>
    private void Update()
    {
      if (mChest != null && mChest.Created && craftPointer != null && craftPointer.gameObject.activeSelf)
      {
        craftPointer.gameObject.SetActive(false);
        chest.gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Returns true whenever Forms exists, even if the form did not activate.
    /// </summary>
    private bool PressBuildChest()
    {
      if (Forms == null) return false;

      var form = Forms.Activate<BuildForm>
        ("Build", null, OnBuildFormDeactivate);
      if (form != null)
      {
        form.TitleId = "CRAFTING_WINDOW";
        form.Recipe = recipe;

        if (GameSession != null)
        {
          form.Actor = GameSession.Actors.Player;
          GameSession.DeactivateFormOnPlayerMovement(form.gameObject);
        }
      }

      return true;
    }

    private void OnBuildFormDeactivate(Form theForm)
    {
      var form = theForm as BuildForm;
      var player = GameSession.Actors.Player;
      if (form != null && player != null)
      {
        // A confirmed form starts a 2f craft that calls Craft. A cancelled one only turns the
        // player back.
        if (form.Result == true)
        {
          var b = player.GetBehaviour<CraftBehaviour>();
          if (b != null) b.Craft(2f, Craft, null);
        }
        else
        {
          var b = player.GetBehaviour<TurnBehaviour>();
          if (b != null) b.TurnBack(null);
        }
      }
    }

    private void Craft()
    {
      if (GameSession == null) return;

      // The chest becomes created, and experience is added, only if removing the recipe items
      // succeeds.
      bool result = GameSession.Actors.Player.RemoveItemByRecipeEx(recipe);
      if (result == true)
      {
        AddExperience();
        if (mChest != null)
        {
          mChest.Created = true;

          if (GM.IsMultiplayer())
          {
            // Sends the chest id, the group location, 0 and an empty string with the craft event.
            Multiplayers.SendEvent(MultiplayerEvent.INVENTORY_CRAFT,
              (int)mChest.Id, (int)mChest.Group.Location, 0, string.Empty);
          }
        }
      }
    }

    private void AddExperience()
    {
      if (recipe != null)
      {
        GameSession.Actors.Player.Experience.AddSkillExperience
          (SkillType.Craftsman, recipe.Experience.GetValue(), true);
      }
    }
  }
  #endregion
}

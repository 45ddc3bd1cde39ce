/*
 * Runs a crafting station: it opens the "Craft" form, fills it with the balance recipes of this
 * station's type, and crafts the recipe the player picks. Dependencies are resolved at
 * construction. The form's activate callback subscribes OnPressCraft, and the deactivate callback
 * unsubscribes it, closes any pending multiplayer resource transaction and turns the player back.
 * CraftRequestResponse removes itself from the multiplayer resource event and crafts only when the
 * request is allowed.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Quavetro.Game.Session;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using System.Collections.Generic;
using System.Linq;
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;

namespace Quavetro.Game.Entities
{
	public class CraftPlace : MonoBehaviour
	{
		[SerializeField]
		[FormerlySerializedAs("mKind")]
		[Engine.Attributes.FieldName("Recipe Type")]
		private RecipeType mType = RecipeType.Other;

		[SerializeField]
		[Engine.Attributes.FieldName("Title Id")]
		private string mTitleId = string.Empty;

		[SerializeField]
		[Engine.Attributes.FieldName("Level")]
		private int mLevel = 0;

		[SerializeField]
		[FieldName("Hide Locked Items")]
		protected bool mHideLockedItems = false;

		[SerializeField]
		[FieldName("Craft Item Place")]
		protected Transform mCraftItemPlace = null;

		//Dependencies

		private FormManager mForms = null;

		private IGameSession mGameSession = null;

		private GameBalance mGameBalance = null;
	
		private ItemRecipe mRecipe = null;

		private CraftForm mCraftForm = null;

		private bool mResourcesRequested = false;

		/// <summary>
		/// Dependencies come from DContainer when the component is constructed, and OnDestroy
		/// clears them; after that, ShowCraftForm does nothing.
		/// </summary>
		public CraftPlace ()
		{
			mForms = DContainer.Resolve<FormManager> ();
			mGameSession = DContainer.Resolve<IGameSession> ();
			mGameBalance = DContainer.Resolve<GameBalance> ();
		}

		public int Level
		{
			get { return mLevel; }
		}

		private void OnDestroy()
		{
			mForms = null;

			mGameSession = null;

			mGameBalance = null;

			mCraftForm = null;
		}

		public void SetLevel(int theLevel)
		{
			mLevel = theLevel;
		}

		public void ShowCraftForm()
		{
			if(mForms == null)
				return;

			// The form manager receives OnCraftFormActivate and OnCraftFormDeactivate as the
			// callbacks for opening and closing this form.
			mForms.Activate ("Craft", OnCraftFormActivate, OnCraftFormDeactivate);
		}

		private void OnCraftFormActivate(Form theForm)
		{
			if(mGameSession == null)
				throw new System.ArgumentNullException ("mGameSession");
			
			CraftForm aCraftForm = theForm as CraftForm;
			if (aCraftForm == null)
				return;

			aCraftForm.TitleId = mTitleId;

			aCraftForm.Actor = mGameSession.Actors.Player;

			aCraftForm.Level = mLevel;

			RecipesSettings aRecipesSettings = mGameBalance.Recipes;
			if (aRecipesSettings != null) 
			{
				// Only recipes of this station's type are kept, sorted by level; for example,
				// levels 3, 1 and 2 reach the form as 1, 2 and 3.
				List<ItemRecipe> aRecipes = aRecipesSettings.Where (
					(ItemRecipe theRecipe) => { return theRecipe.Type == mType; }).OrderBy(x=>x.Level).ToList();
				aCraftForm.SetRecipes (aRecipes, mHideLockedItems);
			}

			// The handler is added on every activation, and OnCraftFormDeactivate removes it, so
			// handlers don't pile up when the form is reopened.
			aCraftForm.CraftEvent += OnPressCraft;

			// Registers the form to be deactivated when the player moves.
			mGameSession.DeactivateFormOnPlayerMovement(theForm.gameObject);

			mCraftForm = aCraftForm;
		}

		private void OnPressCraft(ItemRecipe recipe)
		{
			// The chosen recipe is stored so that a later CraftRequestResponse crafts the same
			// recipe through DoCraft.
			mRecipe = recipe;

			DoCraft ();	
		}

		public void CraftRequestResponse(bool isCraftAllowed)
		{
			// The pending flag is cleared and the handler unsubscribed first, so each response is
			// handled only once.
			mResourcesRequested = false;
			Kernel.Multiplayers.OnResourceTransaction -= CraftRequestResponse;

			if (isCraftAllowed) 
			{
				DoCraft();
				// The transaction is finished after crafting, and then the recipe list of any open
				// form is refreshed.
				Kernel.Multiplayers.ResourceTransactionDone ();

				if (mCraftForm != null)
					mCraftForm.RefreshRecipes ();
			} 
			else
				GameForm.LogMessageId (Kernel.Config.GameLog.PlaceBusyByPlayer);
		}

		private void DoCraft()
		{
			// Nothing is crafted until a recipe has been picked on the form.
			if (mRecipe == null)
				return;

			Debug.Log ("Craft " + mRecipe.Id);

			if(mGameSession != null)
			{				
				mGameSession.Actors.Player.GetBehaviour<CraftBehaviour> ().SimpleCraft (1.0f, null, null);
				Players.Player aPlayer = mGameSession.Actors.Player;
				if (aPlayer != null) 
				{
					// The item-added message is logged only when CraftRecipe reports success.
					if (aPlayer.CraftRecipe (mRecipe, mCraftItemPlace))
						GameForm.LogItemAdded (mRecipe.Id, mRecipe.ProductCount, true);										
				}
			}
		}

		private void OnCraftFormDeactivate(Form theForm)
		{
			if(mGameSession == null)
				throw new System.ArgumentNullException ("mGameSession");
		
			mCraftForm = null;

			CraftForm aCraftForm = theForm as CraftForm;
			if (aCraftForm != null) 
			{
				aCraftForm.CraftEvent -= OnPressCraft;
			}

			// A resource request still pending when the form closes is finished here, so the
			// multiplayer transaction is not left open.
			if (mResourcesRequested) 
			{
				mResourcesRequested = false;
				if (mGameSession.IsMultiplayer)
					mGameSession.Multiplayer.ResourceTransactionDone ();
			}

			Players.Player aPlayer = mGameSession.Actors.Player;
			if(aPlayer != null)
			{
				// The turn-back runs on every close when the player has a TurnBehaviour.
				TurnBehaviour aTurnBehaviour = aPlayer.GetBehaviour<TurnBehaviour>();
				if(aTurnBehaviour != null)
					aTurnBehaviour.TurnBack();
			}
		}
	}

}

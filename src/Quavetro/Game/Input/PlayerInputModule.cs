/*
 * Adapts one Rewired Player to the engine's IInputModule, so game code can query buttons and axes
 * without touching Rewired directly. Each query first checks that Rewired is ready and a player
 * was supplied, and otherwise returns false or 0, so callers may poll before input setup finishes.
 * The category methods switch the player's controller maps on or off by category name.
 */
using UnityEngine;
using Rewired;
using Engine.Input;
using Rewired.Integration.UnityUI;

namespace Quavetro.Game.Input
{
	public class PlayerInputModule : IInputModule
	{
		/// <summary>
		/// The player that every query forwards to; when it is null, every query reports no input.
		/// </summary>
		private Player mPlayer;

		public PlayerInputModule(Player thePlayer)
		{
			mPlayer = thePlayer;
		}

		bool IInputModule.GetAnyButton()
		{
			return ReInput.isReady && mPlayer != null ? (mPlayer.GetAnyButton()) : false;
		}

		bool IInputModule.GetAnyButtonDown()
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetAnyButtonDown() : false;
		}

		bool IInputModule.GetAnyButtonUp()
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetAnyButtonUp() : false;
		}

		bool IInputModule.GetButton(string theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButton(theAction) : false;
		}

		bool IInputModule.GetButtonDown(string theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonDown(theAction) : false;
		}

		bool IInputModule.GetButtonUp(string theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonUp(theAction) : false;
		}

		bool IInputModule.GetButton(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButton(theAction) : false;
		}

		bool IInputModule.GetButtonDown(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonDown(theAction) : false;
		}

		bool IInputModule.GetButtonUp(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonUp(theAction) : false;
		}

		/// <summary>
		/// True only on the frame theActionId goes down while theModifier is held; pressing both on
		/// the same frame also counts, because the modifier is read as held rather than as newly
		/// pressed.
		/// </summary>
		bool IInputModule.GetButtonDown(int theActionId, int theModifier)
		{
			if(ReInput.isReady == false || mPlayer == null)
				return false;

			return mPlayer.GetButtonDown(theActionId) && mPlayer.GetButton(theModifier);
		}

		bool IInputModule.GetButtonPress(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonShortPress(theAction) : false;
		}

		bool IInputModule.GetButtonDoublePress(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonDoublePressDown(theAction) : false;
		}

		float IInputModule.GetButtonTimePressed(int theAction)
		{
			return ReInput.isReady && mPlayer != null ? mPlayer.GetButtonTimePressed(theAction) : 0.0f;
		}

		/// <summary>
		/// Reads the raw axis value, so Rewired applies no smoothing here.
		/// </summary>
		float IInputModule.GetAxis(string theAxis)
		{
            if (ReInput.isReady == false || mPlayer == null)
                return 0.0f;
            
		    return mPlayer.GetAxisRaw(theAxis);
		}
		
		/// <summary>
		/// Enables the player's maps in the named category, returning false and changing nothing if
		/// Rewired or the player's controller maps are unavailable. It only toggles maps the player
		/// already has; it loads none.
		/// </summary>
		public bool AddCategory(string theCategoryName)
		{
		    if (ReInput.isReady == false || mPlayer == null ||
                mPlayer.controllers == null || mPlayer.controllers.maps == null)
                return false;
		    
            mPlayer.controllers.maps.SetMapsEnabled(true, theCategoryName);
		    
		    return true;
		}
		
		public bool RemoveCategory(string theCategoryName)
		{
            if (ReInput.isReady == false || mPlayer == null ||
                mPlayer.controllers == null || mPlayer.controllers.maps == null)
                return false;
		    
		    mPlayer.controllers.maps.SetMapsEnabled(false, theCategoryName);
		    
		    return true;
		}
		
		/// <summary>
		/// Same effect as AddCategory, since both end in the same map-enabling call.
		/// </summary>
		public bool EnableCategory(string theCategoryName)
		{
		    return AddCategory(theCategoryName);
		}
		
		public bool DisableCategory(string theCategoryName)
		{
            return RemoveCategory(theCategoryName);
		}
		
		public void ResetCategories()
		{
		}
	}
}

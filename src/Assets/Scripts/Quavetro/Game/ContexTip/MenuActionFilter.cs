/*
 * Menu-side filters for context tips. Each public method inspects the current context object or
 * form in Kernel.ContextTips and sets mIsEnabled to true when its condition holds. None of them
 * sets the flag back to false, so an early return leaves whatever value it already had; the flag
 * has to be cleared elsewhere before a check. Profile filters look at the ProfileSlot on the
 * context object. Tab filters ask MainMenuNewForm which menu and tab are open. The options filters
 * test whether a TextSelector can still step forward or back.
 */
using UnityEngine;
using Engine.UI.Forms;
using Engine.Components;
using Engine.UI;
using Assets.Scripts.Quavetro.Game.ContexTip;
using Quavetro.Game.Storages;
using Quavetro.Game.UI;
using Quavetro.Game.Inventories;
using Quavetro.Game.Packs;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class MenuActionFilter : ContextActionFilter
    {
        public void FilterProfileIsNew()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return;

            ProfileSlot slot = obj.GetComponent<ProfileSlot>();
            if (slot == null)
                return;

            // A slot without a profile enables neither FilterProfileIsNew nor
            // FilterProfileIsNotNew; with a profile, exactly one of them enables, depending on
            // IsCreated.
            if (slot.Profile == null || slot.Profile.IsCreated)
                return;

            mIsEnabled = true;
        }

        public void FilterProfileIsNotNew()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return;

            ProfileSlot slot = obj.GetComponent<ProfileSlot>();
            if (slot == null)
                return;

            if (slot.Profile == null || !slot.Profile.IsCreated)
                return;

            mIsEnabled = true;
        }

        public void FilterHideMultiplayerMenu()
        {
            //check if current form - is mainmenu
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            // Enables when the main menu form is current but neither its main menu nor any tab is
            // active.
            if (!form.IsAnyTabOpen() && !form.IsMainMenuActive())
                mIsEnabled = true;
        }

        public void FilterServersTabOpen()
        {
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            if (form.IsServerListTabOpen())
                mIsEnabled = true;
        }

        public void FilterServeSettingsTabOpen()
        {
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            if (form.IsServerSettingsTabOpen())
                mIsEnabled = true;
        }

        public void FilterKeyboardTabOpen()
        {
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            // Needs both the settings menu and the keyboard tab; an open keyboard tab alone does
            // not enable.
            if (form.IsSettingsMenuActive() && form.IsKeyboardTabOpen())
                mIsEnabled = true;
        }

        public void FilterOptionsTabOpen()
        {
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            // Differs from FilterSettingsTabsClose only in the tab test: any open tab inside
            // settings enables this filter, and no open tab enables that one.
            if (form.IsSettingsMenuActive() && form.IsAnyTabOpen())
                mIsEnabled = true;
        }

        public void FilterOptionsInc()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return;

            // GetComponentInChildren also searches the context object itself, so the selector may
            // sit on it or on a child.
            TextSelector selector = obj.GetComponentInChildren<TextSelector>();
            if (selector == null)
                return;

            // Enables while a next item exists: with 3 items and SelectedIndex 1, 1 < 2 enables,
            // while at index 2 it stays off. With an empty list the bound is -1, so no index of 0
            // or above enables.
            if (selector.SelectedIndex < selector.Items.Count - 1)
                mIsEnabled = true;
        }

        public void FilterOptionsDec()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return;

            TextSelector selector = obj.GetComponentInChildren<TextSelector>();
            if (selector == null)
                return;

            // Mirror of FilterOptionsInc: enables whenever the selection is past the first item,
            // for example at index 1 of any list, and stays off at index 0.
            if (selector.SelectedIndex > 0)
                mIsEnabled = true;
        }

        public void FilterSettingsTabsClose()
        {
            MainMenuNewForm form = global::Quavetro.Game.Kernel.ContextTips.Form as MainMenuNewForm;
            if (form == null)
                return;

            if (form.IsSettingsMenuActive() && !form.IsAnyTabOpen())
                mIsEnabled = true;
        }
    }
}

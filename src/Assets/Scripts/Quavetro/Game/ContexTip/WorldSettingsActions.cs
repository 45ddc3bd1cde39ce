/*
 * Filters and performs the world-settings context actions for one totem slot of the world settings
 * dialog. GetTotemIndex reads the slot index from the context object, and SettingsDialog narrows
 * the context tips' form to the dialog. Each filter sets IsEnabled from the slot's entry in the
 * multiplayer world-mode array: Close offers adding a bot, Ai offers removing one, and Players
 * offers closing the land. Filters only ever set IsEnabled to true, so every early return leaves
 * the action off.
 */
using UnityEngine;
using Engine.UI.Forms;
using Engine.Components;
using Engine.UI;
using Assets.Scripts.Quavetro.Game.ContexTip;
using Quavetro.Game;
using Quavetro.Game.Storages;
using Quavetro.Game.UI;
using Quavetro.Game.Inventories;
using Quavetro.Game.Packs;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using static Quavetro.Game.Kernel;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;
using Engine.UI.Components;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class WorldSettingsActions : ContextActionFilter
    {
        public void AddRemoveBot()
        {
            WorldSettingsDialog dlg = SettingsDialog();
            if (dlg == null)
                return;

            int totemIndex = GetTotemIndex();
            if (totemIndex == -1)
                return;

            // The dialog decides whether the slot may change and how. Tips are refreshed
            // afterwards so the add, remove and close filters are evaluated again for the slot's
            // new mode.
            if (dlg.CanChangeWorldMode(totemIndex))
            {
                dlg.ChangeWorldMode(totemIndex);
                global::Quavetro.Game.Kernel.ContextTips.Refresh();
            }
        }

        public void FilterAddBot()
        {
            WorldSettingsDialog dlg = SettingsDialog();
            if (dlg == null || !dlg.IsWorldEditEnabled())
                return;

            int totemIndex = GetTotemIndex();
            if (totemIndex == -1)
                return;

            if (Multiplayers.gameSettings.worldMode[totemIndex] == MultiplayerWorldMode.Close)
                IsEnabled = true;
        }

        public void FilterRemoveBot()
        {
            WorldSettingsDialog dlg = SettingsDialog();
            if (dlg == null || !dlg.IsWorldEditEnabled())
                return;

            int totemIndex = GetTotemIndex();
            if (totemIndex == -1)
                return;

            if (Multiplayers.gameSettings.worldMode[totemIndex] == MultiplayerWorldMode.Ai)
                IsEnabled = true;
        }

        public void FilterCloseLand()
        {
            // Closing a land is offered only in multiplayer mode, and only while world editing is
            // enabled.
            if (!Profiles.IsMultiplayerMode)
                return;

            WorldSettingsDialog dlg = SettingsDialog();
            if (dlg == null || !dlg.IsWorldEditEnabled())
                return;

            int totemIndex = GetTotemIndex();
            if (totemIndex == -1)
                return;

            // The local player's own totem slot cannot be closed.
            MultiplayerPlayerData player = Multiplayers.FindPlayer(Multiplayers.GetSteamID());
            if (player != null && player.totemID == totemIndex)
                return;

            if (Multiplayers.gameSettings.worldMode[totemIndex] == MultiplayerWorldMode.Players)
                IsEnabled = true;
        }

        public void FilterSelectWorld()
        {
            int totemIndex = GetTotemIndex();
            if (totemIndex == -1)
                return;

            WorldSettingsDialog dlg = SettingsDialog();
            if (dlg == null || !dlg.IsWorldSelectEnabled(totemIndex))
                return;

            // Outside multiplayer, the first entry of the settings' player list stands for the
            // local player. A world already held by that player is not offered again.
            MultiplayerPlayerData player
                = GM.IsMultiplayer() 
                ? Multiplayers.FindPlayer(Multiplayers.GetSteamID()) 
                : Multiplayers.gameSettings.players[0];

            if (player != null && player.totemID == totemIndex)
                return;

            IsEnabled = true;
        }

        /// <summary>
        /// Returns -1 when there is no context object, or no KeyIntContainer on it or its children.
        /// Otherwise it returns the container's TotemIndex value, which callers use directly as an
        /// index into worldMode.
        /// </summary>
        private int GetTotemIndex()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return -1;

            KeyIntContainer keyInt = obj.GetComponent<KeyIntContainer>();
            if (keyInt == null)
                keyInt = obj.GetComponentInChildren<KeyIntContainer>();

            if (keyInt == null)
                return -1;

            return keyInt.Get("TotemIndex");
        }

        private WorldSettingsDialog SettingsDialog()
        {
            Form form = global::Quavetro.Game.Kernel.ContextTips.Form;
            if (form == null)
                return null;

            // Returns null when the form is some other type, which every caller treats the same as
            // a missing dialog.
            return form as WorldSettingsDialog;
        }
    }
}

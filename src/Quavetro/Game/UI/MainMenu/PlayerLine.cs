/*
 * Fills one row of a player list from an Actor: name, class, skill points, a loser marker, and
 * delete and ban buttons. Init looks up the child widgets by name, and Awake runs it, so the
 * fields are in place before Actor is assigned. Setting Actor runs SetPlayer, which either shows
 * the actor's data or, for null, resets the row to dashes.
 */
using Quavetro.Game.Actors;
using Engine.Components.Extenstions;
using Engine.UI;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Quavetro.Game.Input;
using Quavetro.Game.Utils;
using Engine.Attributes;

namespace Quavetro.Game.UI.MainMenu
{
    public class PlayerLine : MonoBehaviour
    {
        GameObject skull;
        TextMeshProUGUI nameLabel;
        TextLabel typeLabel;
        TextMeshProUGUI starsLabel;
        UnityEngine.UI.Button deleteButton;
        UnityEngine.UI.Button banButton;

        private Actor actor;

        public Actor Actor
        {
            get => actor;
            set => SetPlayer(value);
        }

        public void Awake()
        {
            Init();
        }

        public void Init()
        {
            skull = this.gameObject.FindRecursive("skull");
            nameLabel = this.gameObject.FindRecursive<TextMeshProUGUI>("PlayerName1");
            typeLabel = this.gameObject.FindRecursive<TextLabel>("TypeName");
            starsLabel = this.gameObject.FindRecursive<TextMeshProUGUI>("StarCount");
            deleteButton = this.gameObject.FindRecursive<UnityEngine.UI.Button>("ButtonDelete");
            banButton = this.gameObject.FindRecursive<UnityEngine.UI.Button>("ButtonBan");
        }

        private void SetPlayer(Actor actorData)
        {
            actor = actorData;

            if (actorData != null)
            {
                int id = -1;
                bool isAI = false;
                // FindPlayerID reports whether the actor is an AI. AI names are localized and get
                // the " - AI" suffix, while human names are shown as stored.
                Kernel.Multiplayers.FindPlayerID(actorData, out id, out isAI);

                skull.SetActive(actorData.Loser);
                if (isAI)
                    nameLabel.SetText(Kernel.Localization.Get(actorData.Name) + " - AI");
                else
                {          
                    nameLabel.SetText(actorData.Name);
                }

                // The class label is a localization key built from the enum name; for example, a
                // class named X gives "Actor_Class_X".
                typeLabel.TextId = "Actor_Class_" + actorData.ActorClass.ToString();
                starsLabel.SetText(actorData.Experience.GetSkillPoints().ToString());

                //Кнопка удалить и забанить
                bool active = true;
                // Shown only to the server in multiplayer mode, and never for AI players or for
                // the local player's own Steam ID.
                if (isAI || !Kernel.Profiles.IsMultiplayerMode || !Kernel.Multiplayers.IsServer() || actorData.SteamID == Kernel.Multiplayers.GetSteamID())
                    active = false;
                deleteButton.gameObject.SetActive(active);
                banButton.gameObject.SetActive(active);

                // In multiplayer, a human player's name is replaced by the session's personal
                // name. It is colored green when online, and red when offline or when no session
                // player matches the Steam ID.
                if (Kernel.Profiles.IsMultiplayerMode && !isAI)
                {
                    var player = Kernel.Multiplayers.FindPlayer(actorData.SteamID);

                    if (player != null)
                    {
                        nameLabel.SetText(Kernel.Multiplayers.GetValidPersonalName(player.ID));
                        if (player.isOnline)
                            nameLabel.color = Color.green;
                        else
                            nameLabel.color = Color.red;
                        return;
                    }
                    nameLabel.color = Color.red;
                }
                else
                    nameLabel.color = Color.white;
                // Both returns skip the placeholder reset below, which only a null actor reaches.
                return;
            }
            // A null actor resets the row: white dash placeholders, no loser marker and hidden
            // buttons.
            nameLabel.color = Color.white;
            skull.SetActive(false);
            nameLabel.SetText("-");
            typeLabel.TextId = string.Empty;
            typeLabel.Text = "-";
            starsLabel.SetText("-");
            deleteButton.gameObject.SetActive(false);
            banButton.gameObject.SetActive(false);
        }
    }
}

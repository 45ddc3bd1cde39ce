/*
 * Shows one selectable character class, using a Toggle and a Spine SkeletonGraphic avatar from the
 * same object, with a highlight shown on hover. Awake caches the toggle and avatar, which Start
 * needs. In multiplayer mode, Start looks for another non-empty player who already holds this
 * class. If it finds one, the entry becomes non-interactable and dimmed, and it shows that
 * player's name and an optional disabled frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

using Quavetro;
using Quavetro.Game.Actors;
using Quavetro.Game.Utils;
using Engine.Attributes;
using Engine.UI;

namespace Quavetro.Game.UI
{
	public class CharacterView : MonoBehaviour
	{
		
		// fields
		[SerializeField]
		private Transform highlight;
		[SerializeField]
		private TextLabel playerName;
		[SerializeField]
		private Transform frameDisable;

		[FieldName("Class")]
		[SerializeField]
		ActorClass mActorClass = ActorClass.Undefined;
		[FieldName("Description Id")]
		[SerializeField]
		string mDescriptionId = string.Empty;
		[FieldName("Description Other Id")]
		[SerializeField]
		string mDescriptionOtherId = string.Empty;

		private Toggle toggle = null;
		private SkeletonGraphic avatar = null;

		// prop
		public ActorClass ActorClass { get { return mActorClass; } }
		public string DescriptionId { get { return mDescriptionId; } }
		public string DescriptionOtherId { get { return mDescriptionOtherId; } }

		public Toggle Toggle { get { return toggle; }}
		// unity events
		private void Awake() {
			toggle = GetComponent<Toggle>();
			avatar = GetComponent<SkeletonGraphic>();
			
		}

		private void Start() {
            // Every entry starts enabled at full opacity; the multiplayer check below may then
            // lock it.
            SetInteractable(isInteractable: true);
			// Without a name label the multiplayer check is skipped and the entry stays
			// selectable.
			if(playerName != null)
			{
				playerName.Text = string.Empty;
				playerName.gameObject.SetActive(false);
				if(frameDisable != null)
					frameDisable.gameObject.SetActive(false);

				if(Kernel.Profiles.IsMultiplayerMode){
					MultiplayerPlayerData localPlayer = Kernel.Multiplayers.FindPlayer(Kernel.Multiplayers.GetSteamID());
					// If the local player isn't in the lobby data, no entry is locked.
					if(localPlayer != null){
						ActorClass hero = this.ActorClass;
						foreach(MultiplayerPlayerData player in Kernel.Multiplayers.gameSettings.players){	
							// The local player is skipped so a player's own pick never locks the
							// entry; the first other match wins.
							if(!player.IsEmpty() && player.ID != localPlayer.ID && player.actorClass == hero){
								SetInteractable(isInteractable: false);
								playerName.gameObject.SetActive(true);
								if(frameDisable != null)
									frameDisable.gameObject.SetActive(true);
								playerName.Text = player.name;
								break;
							}
						}
					}
				}
			}
		}

		public void OnHover(bool isHovered) {
			if(highlight != null) {
				highlight.gameObject.SetActive(isHovered);
			}
		}

		private void SetInteractable(bool isInteractable) {
			// Without a Toggle nothing changes, including the avatar alpha.
			if(toggle == null) return;
			if(avatar != null) {
				Color color = avatar.color;
				// Taken characters show at half alpha.
				color.a = isInteractable? 1f: 0.5f;
				avatar.color = color;
			}
			toggle.interactable = isInteractable;
		}
	}
}

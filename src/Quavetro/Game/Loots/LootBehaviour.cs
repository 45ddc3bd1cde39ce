using System.Collections;
using Engine;
using Engine.Attributes;
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using static Quavetro.Game.Kernel;

namespace Quavetro.Game.Loots
{
	/// <summary>
	/// The scene object of a loot: the player picks it up (through the server
	/// in a multiplayer game), its pack goes to the player's bags and it flies
	/// to the player.
	/// </summary>
	public class LootBehaviour : MonoBehaviour
	{
		[FieldName("Trigger")]
		[SerializeField]
		private ActiveElement mTrigger;

		protected Loot mLoot;
		protected readonly IGameSession mGameSession;

		public LootBehaviour()
		{
			DContainer.TryResolve<IGameSession>(out mGameSession);
		}

		public bool IsFly { get; protected set; }

		public Loot Loot
		{
			get { return mLoot; }
		}

		public void Start()
		{
			if (mTrigger != null)
			{
				mTrigger.SetActionRange(6);
				mTrigger.PostAction = PickUp;
			}
		}

		protected void OnDestroy()
		{
			if (mLoot != null)
			{
				mLoot.Behaviour = null;
				mLoot = null;
			}
		}

		public void Initialize(Loot theLoot)
		{
			mLoot = theLoot;
			if (mLoot != null)
			{
				mLoot.Behaviour = this;
			}
		}

		/// <summary>
		/// Picks the loot up, or asks the server for it in a multiplayer game.
		/// </summary>
		public bool PickUp()
		{
			if (mGameSession == null || mLoot == null || IsFly)
			{
				return false;
			}

			if (!mGameSession.IsMultiplayer)
			{
				return PickupRaw();
			}

			if (mLoot.IsTaken)
			{
				return false;
			}
			mGameSession.Multiplayer.SendServerEvent(MultiplayerEvent.LOOT_TAKE, mLoot.Id);
			return true;
		}

		/// <summary>
		/// Puts the pack of the loot in the player's bags. When all of it fits the
		/// loot leaves its location and flies to the player.
		/// </summary>
		public bool PickupRaw()
		{
			Actor aPlayer = mGameSession != null ? mGameSession.Actors.Player : null;
			if (IsFly || mLoot == null || mLoot.Pack == null || aPlayer == null)
			{
				return false;
			}

			Pack aPack = mLoot.Pack;
			string anItemId = aPack.ItemId;
			int anItemCount = aPack.ItemCount;
			int aCount = aPlayer.AddPack(aPack);
			if (aCount == 0)
			{
				return false;
			}
			GameForm.LogItemAdded(anItemId, aCount, true);
			SoundManager.Play("item_get", false, 1f, null, true);

			if (aCount < anItemCount)
			{
				return true;
			}

			if (mLoot.Parent != null)
			{
				mLoot.Parent.Remove(mLoot);
			}
			StartCoroutine(Fly(aPlayer));
			return true;
		}

		private IEnumerator Fly(Actor thePlayer)
		{
			IsFly = true;
			float aTime = 0.0f;
			Vector3 aStartPosition = transform.position;
			yield return new WaitForSeconds(0.06f);
			while (aTime < 1.0f)
			{
				aTime += Time.deltaTime * 6;
				Vector3 aTargetPosition = thePlayer.GameObject.transform.position;
				Vector3 anEndPosition = new Vector3(aTargetPosition.x, aTargetPosition.y + 2.0f, 0.0f);
				transform.position = Vector3.Lerp(aStartPosition, anEndPosition, aTime);
				yield return new WaitForEndOfFrame();
			}

			Destroy(gameObject);
		}
	}
}

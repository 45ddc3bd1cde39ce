/*
 * Acts as a drop target that drops dragged packs out through the player's behaviour. The filter
 * allows a drop only while the session has a player behaviour, and it disallows swaps. The drop
 * handler splits the pack if needed and reports how many items were dropped.
 */
using Quavetro.Game.Session;
using Engine;
using Engine.Carrier;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Quavetro.Game.UI.Game
{
	public class DropPanel : MonoBehaviour, ICarrierFilter, ICarrierDrop
	{
		IGameSession mGameSession;

		public DropPanel()
		{
			DContainer.TryResolve(out mGameSession);
		}

		void ICarrierFilter.OnCarrierFilter(CarrierEventData theEventData)
		{
			theEventData.Drop = mGameSession != null && mGameSession.Actors.Player.Behaviour != null;
			theEventData.Swap = false;
		}

		void ICarrierDrop.OnCarrierDrop(CarrierEventData theEventData)
		{
			var lPlayerBehaviour = mGameSession != null ? mGameSession.Actors.Player.Behaviour : null;
			if (lPlayerBehaviour == null)
			{
				return;
			}
			var lPack = theEventData.Item as Packs.Pack;
			if (lPack == null)
			{
				// For any item that is not a pack, it reports that no items were dropped.
				theEventData.PortionSize = 0;
				return;
			}
			// A stack of 10 with portion 4 takes Sub(4), drops that pack and releases the extra
			// reference. If the whole held count goes, the original pack is dropped and cleared
			// from the carrier.
			var lAmount = Mathf.Min(lPack.StackSize, theEventData.PortionSize);
			var lDropPack = lPack;
			if (theEventData.ItemCount != lAmount)
			{
				lDropPack = lPack.Sub(lAmount);
				lDropPack.AddRef();
			}
			lPlayerBehaviour.Drop(lDropPack);
			if (!ReferenceEquals(lDropPack, lPack))
			{
				lDropPack.ReleaseRef();
			}
			else if (lAmount == theEventData.ItemCount)
			{
				lPack.ReleaseRef();
				theEventData.Item = null;
			}
			theEventData.PortionSize = lAmount;
		}
	}
}

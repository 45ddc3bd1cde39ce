using System;
using UnityEngine.Networking;
using Xunit;
using Quavetro.Game.Base;
using Quavetro.Game.Flora;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J103: the host's plants kept in step with the players by PLANT_* messages, and reset
	[Collection("EngineHost")]
	public class PlantSyncTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J103: Bob's blow on a plant is applied by the host and its Hp sent back (PLANT_HIT); Bob's felling kills
		// the host's plant (PLANT_KILL); the reset of the flora brings it back
		[Fact]
		public void PlantHitsAndKillsAreSyncedAndTheFloraReset()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			aBob.ReceiveWorld();
			Location aLocation = Game.Player.Location;
			Plant aPlant = null;
			for (int i = 0; i < 1000 && aPlant == null; i++)
			{
				aPlant = Kernel.GameSession.Flora.GetPlant(aLocation, (ushort)i);
				aPlant = aPlant != null && aPlant.Hp > 5 ? aPlant : null;
			}
			int aHp = aPlant.Hp;

			aBob.Send((short)NetworkMessageType.SERVER_EVENT, Event(aBob, MultiplayerEvent.PLANT_HIT, (int)aLocation, (int)aPlant.Id, 5));
			Game.Frames(2);
			aBob.Pump();
			Assert.Equal(aHp - 5, aPlant.Hp);
			MessageEvent aHit = Received(aBob, MultiplayerEvent.PLANT_HIT);
			Assert.NotNull(aHit);
			Assert.Equal((int)aPlant.Id, aHit.data1);
			Assert.Equal(aHp - 5, aHit.data2);
			Assert.Equal(aBob.NetworkId.ToString(), aHit.dataStr);

			aBob.Send((short)NetworkMessageType.EVENT, Event(aBob, MultiplayerEvent.PLANT_KILL, (int)aLocation, (int)aPlant.Id, 0));
			Game.Frames(2);
			Assert.True(aPlant.Dead);

			Assert.True(Kernel.GameSession.Flora.RespawnAllPlants());
			Assert.False(aPlant.Dead);
			Assert.True(aPlant.Borned);
			Assert.Equal(1, aPlant.Level);
		}

		private static MessageEvent Event(RemotePeer thePeer, MultiplayerEvent theEvent, int theData0, int theData1, int theData2)
		{
			MessageEvent aEvent = new MessageEvent();
			aEvent.senderId = thePeer.NetworkId;
			aEvent.eventId = (int)theEvent;
			aEvent.data0 = theData0;
			aEvent.data1 = theData1;
			aEvent.data2 = theData2;
			aEvent.dataStr = string.Empty;
			return aEvent;
		}

		private static MessageEvent Received(RemotePeer thePeer, MultiplayerEvent theEvent)
		{
			foreach (NetworkReader aReader in thePeer.Received((short)NetworkMessageType.EVENT))
			{
				MessageEvent aEvent = new MessageEvent();
				aEvent.Deserialize(aReader);
				if (aEvent.eventId == (int)theEvent)
				{
					return aEvent;
				}
			}
			return null;
		}
	}
}

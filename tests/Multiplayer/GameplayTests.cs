using System;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Unity;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Flora;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J131-J133: a joined player's gameplay in the host's game: the event bus, the per-player commands and RPCs, its pawn.
	[Collection("EngineHost")]
	public class GameplayTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J131
		[Fact]
		public void EventsGoThroughTheBusToTheReceivingSession()
		{
			RemotePeer aBob = HostWithBob(-1);
			Location aLocation = Game.Player.Location;
			Plant aPlant = null;
			for (int i = 0; i < 1000 && aPlant == null; i++)
			{
				aPlant = Kernel.GameSession.Flora.GetPlant(aLocation, (ushort)i);
				aPlant = aPlant != null && aPlant.Level > 1 ? aPlant : null;
			}
			int aLevel = aPlant.Level;

			// Bob: a chat line, a farm building built, a plant harvested (asked of the server)
			aBob.Send((short)NetworkMessageType.EVENT, Event(aBob, MultiplayerEvent.CHAT_MESSAGE, -1, 0, 0, "hello"));
			aBob.Send((short)NetworkMessageType.EVENT, Event(aBob, MultiplayerEvent.BUILDING_CREATE, (int)Game.Player.HomeLand, (int)BuildingSide.Right, (int)BuildingType.ChickenCoop, string.Empty));
			aBob.Send((short)NetworkMessageType.SERVER_EVENT, Event(aBob, MultiplayerEvent.PLANT_COLLECT, (int)aLocation, (int)aPlant.Id, 0, string.Empty));
			Game.Frames(2);

			Assert.Contains("Bob:  hello", Kernel.GameSession.Chat.GetText());
			Assert.Equal(BuildingType.ChickenCoop, Kernel.GameSession.Buildings.GetGroup(Game.Player.HomeLand).GetMiniBuilding(BuildingSide.Right).Type);
			Assert.Equal(aLevel - 1, aPlant.Level);

			// The host's chat line to Bob (typed in the HUD's chat) and the harvest reach Bob's side
			Game.Feed("action Chat", "wait 2", "text mChatInput Bob: hi", "wait 1", "key Return", "wait 2");
			aBob.Pump();
			MessageEvent aChat = Received(aBob, MultiplayerEvent.CHAT_MESSAGE, e => e.dataStr == "hi");
			Assert.Equal(aBob.NetworkId, aChat.data0);
			Assert.Equal(0, aChat.senderId);
			MessageEvent aHarvest = Received(aBob, MultiplayerEvent.PLANT_COLLECT, e => true);
			Assert.Equal((int)aPlant.Id, aHarvest.data1);
			Assert.Equal(aLevel - 1, aHarvest.data2);
		}

		// J131: the server lets one player at a time use a chest: the host's Use key at the workshop's big chest Bob holds
		// is refused, once Bob closes it the chest opens
		[Fact]
		public void AChestIsOpenedByOnePlayerAtATime()
		{
			RemotePeer aBob = HostWithBob(-1);
			Game.Feed(Tests.Castle.CastleScene.ToWorkshop);
			Game.Feed(Tests.Castle.CastleScene.BigChest);
			int aChest = UnityEngine.Object.FindObjectOfType<Quavetro.Game.Chests.ChestBehaviour>().ChestStorage.Id;
			aBob.Send((short)NetworkMessageType.SERVER_EVENT, Event(aBob, MultiplayerEvent.CHEST_OPEN, aChest, 0, 0, string.Empty));
			// the first press turns the hero to the chest
			Game.Feed("wait 2", "action Use 0.3", "wait 30", "action Use 0.3", "wait 60");
			Assert.Contains("ServerChestOpen 0 " + aChest + " False", Game.Log);
			Assert.Null(Kernel.FormManager.TopForm.GetComponent<ChestsForm>());

			aBob.Send((short)NetworkMessageType.SERVER_EVENT, Event(aBob, MultiplayerEvent.CHEST_CLOSE, 0, 0, 0, string.Empty));
			Game.Feed("wait 2", "action Use 0.3", "wait 60");
			Assert.NotNull(Kernel.FormManager.TopForm.GetComponent<ChestsForm>());
		}

		// J132
		[Fact]
		public void PlayerCommandsAndRpcsAreWrittenAndReadAsBytes()
		{
			RemotePeer aBob = HostWithBob(-1);
			Location aLocation = Game.Player.Location;
			int aHp = Game.Player.Hp;

			// Bob's game: its hero enters the host's location, stops at (5, 2), hits the host's hero for 7
			uint aId = (uint)aBob.NetworkId;
			aBob.Command("CmdSceneEnter", w => { w.WritePackedUInt32(aId); w.WritePackedUInt32((uint)aLocation); w.Write(new Vector2(3, 1)); });
			aBob.Command("CmdPlayerMoveStop", w => { w.WritePackedUInt32(aId); w.Write(new Vector2(5, 2)); });
			MultiplayerHit aHit = new MultiplayerHit();
			aHit.entity.type = EntityType.Actor;
			aHit.entity.Id = aBob.NetworkId;
			aHit.entity.subId = (int)EntityActorType.Player;
			aHit.damage = 7;
			MultiplayerEntity aTarget = new MultiplayerEntity();
			aTarget.type = EntityType.Actor;
			aTarget.Id = 0;
			aTarget.subId = (int)EntityActorType.Player;
			aBob.Command("CmdHit", w => { w.WritePackedUInt32(aId); GeneratedNetworkCode._WriteMultiplayerHit_None(w, aHit); GeneratedNetworkCode._WriteMultiplayerEntity_None(w, aTarget); });
			Game.Frames(2);

			// The host's server ran the commands; their RPCs, read by the host's client, moved Bob's pawn and hit the hero
			Player aPawn = Kernel.Multiplayers.FindPlayer(aBob.NetworkId).player;
			Assert.Equal(aLocation, aPawn.Location);
			Assert.Equal(new Vector2(5, 2), aPawn.Position);
			Assert.Equal(aHp - 7, Game.Player.Hp);

			// The same RPCs reached Bob as bytes
			aBob.Pump();
			NetworkReader aStop = aBob.ReceivedRpcs("RpcPlayerMoveStop")[0];
			Assert.Equal(aId, aStop.ReadPackedUInt32());
			Assert.Equal(new Vector2(5, 2), aStop.ReadVector2());
			NetworkReader aHitRpc = aBob.ReceivedRpcs("RpcHit")[0];
			Assert.Equal(aId, aHitRpc.ReadPackedUInt32());
			Assert.Equal(7, GeneratedNetworkCode._ReadMultiplayerHit_None(aHitRpc).damage);

			// The host's hero data every 0.1 s
			aBob.Messages.Clear();
			Game.Frames(60);
			aBob.Pump();
			Assert.InRange(aBob.ReceivedRpcs("RpcUpdatePlayerData").FindAll(r => r.ReadPackedUInt32() == 0).Count, 9, 11);
		}

		// J133; an outgoing creature runs from the nearest player of its location, the remote one too
		[Fact]
		public void RemotePlayerShowsItsHealthAndIsAnEnemyToAttack()
		{
			RemotePeer aBob = HostWithBob(1);
			uint aId = (uint)aBob.NetworkId;
			aBob.Command("CmdSceneEnter", w => { w.WritePackedUInt32(aId); w.WritePackedUInt32((uint)Game.Player.Location); w.Write(new Vector2(3, 1)); });
			Game.Frames(2);

			Player aPawn = Kernel.Multiplayers.FindPlayer(aBob.NetworkId).player;
			MultiplayerPlayerBehaviour aBehaviour = (MultiplayerPlayerBehaviour)aPawn.ActorBehaviour;
			Assert.Same(aPawn, aBehaviour.Player);
			Assert.False(Game.Player.IsAlly(aPawn));

			// the pointer over his pawn shows his health
			Vector3 aScreen = Engine.DContainer.Resolve<Quavetro.Game.Entities.SceneCamera>().Camera.WorldToScreenPoint(aBehaviour.GetComponentInChildren<InteractiveElement>().transform.position);
			Game.Feed("mouse " + aScreen.x + " " + aScreen.y, "wait 2");
			Assert.True(Kernel.FormManager.Get<GameForm>().HealthBar.gameObject.activeSelf);

			// a player the fauna sees too: Bob stops 5 left of the wolf of x -20 (the hero at 0 farther right); its troop's life
			// passes while he sees it, so it goes out running from the nearer player, Bob: to the right
			Quavetro.Game.Fauna.Creature aWolf = Kernel.GameSession.Fauna.GetGroup(Game.Player.Location).GetByIndex(0).GetCreature(0);
			Vector2 aStop = new Vector2(aWolf.Position.x - 5.0f, 0);
			aBob.Command("CmdPlayerMoveStop", w => { w.WritePackedUInt32(aId); w.Write(aStop); });
			for (int i = 0; i < 200 && !aWolf.Parent.OutDated; i++)
			{
				Tests.World.World.Hours(1);
			}
			Game.Until(() => aWolf.Behaviour.Outgoing, "the wolf going out");
			float aX = aWolf.Position.x;
			Game.Frames(120);
			Assert.True(aWolf.Position.x > aX, "the outgoing wolf ran from " + aX + " to " + aWolf.Position.x + ", Bob at " + aStop.x);
		}

		// J59: in a game of two players a land its landlord is its last player (Bob), so the host's view of her greenhouse keeps the tag
		// "Buildings": on the horde night (the state it starts from) the skeleton hits it, the repair hint shows, her bow kills it and
		// the repair restores it for its price (README "Multiplayer jobs": HordeA.txt; the lands' other creatures kept out, so no wolf
		// to shoot first, and the skeleton before her: no turn)
		[Fact]
		public void TheHordesBlowsDamageTheGreenhouseThatIsRepaired()
		{
			Game.Boot();
			Tests.World.World.WithoutFauna("ID_4000");
			HostWithBob(-1, false);
			Game.Player.Inventory.AddItemToBags("ID_10", 3);
			Game.Feed(Tests.Castle.CastleScene.Minibuilding);
			BuildingBehaviour aSite = UnityEngine.Object.FindObjectOfType<BuildingBehaviour>();
			Game.Feed(Tests.Castle.CastleScene.Use);
			Game.Feed("click Minibuilding/Greenhouse", "wait 2", "click mBuildPanel/mBuildButton", "wait 200");
			Quavetro.Game.Buildings.Building aGreenhouse = aSite.Building;
			Assert.Equal(BuildingType.GreenHouse, aGreenhouse.Type);
			Assert.Equal("Buildings", aSite.BuildingObject.tag);

			Tests.World.GameLogicTests.To(Kernel.GameBalance.Different.HordePeriod, Kernel.GameSession.GameTimer.DayHourCount);
			GameObject aHint = aSite.transform.Find("Icons/Repair").gameObject;
			Game.Feed("action ChangeWeapon", "wait 2");
			Game.Until(() => aHint.activeSelf, "the skeleton's blows at the greenhouse", 6000);
			Game.Feed("action Attack 20", "wait 2100");
			Assert.Contains("Add to achievment ID_6014", Game.Log);
			Quavetro.Game.Settings.Recipe aPrice = Kernel.GameBalance.Buildings.GetRepairRecipe(aGreenhouse);
			int aMoney = Game.Player.Money;
			int aWood = Game.Player.GetItemCount("ID_10");
			Game.Feed(Tests.Castle.CastleScene.Use);
			Game.Feed("click Minibuilding/Repair", "wait 2", "click mRepairPanel/mBuildButton", "wait 200");
			Assert.Equal(aGreenhouse.HpMax, aGreenhouse.Hp);
			Assert.Equal(new[] { aMoney - aPrice.Cost, aWood - aPrice[0].ItemCount }, new[] { Game.Player.Money, Game.Player.GetItemCount("ID_10") });
			Assert.False(aHint.activeSelf);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// The host's game (booted first if theBoot) with Bob joined (in theLand if not -1) and his world loaded
		private static RemotePeer HostWithBob(int theLand, bool theBoot = true)
		{
			Mp.Host(theBoot);
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID, theLand);
			aBob.ReceiveWorld();
			return aBob;
		}

		private static MessageEvent Event(RemotePeer thePeer, MultiplayerEvent theEvent, int theData0, int theData1, int theData2, string theText)
		{
			MessageEvent aEvent = new MessageEvent();
			aEvent.senderId = thePeer.NetworkId;
			aEvent.eventId = (int)theEvent;
			aEvent.data0 = theData0;
			aEvent.data1 = theData1;
			aEvent.data2 = theData2;
			aEvent.dataStr = theText;
			return aEvent;
		}

		private static MessageEvent Received(RemotePeer thePeer, MultiplayerEvent theEvent, Predicate<MessageEvent> theMatch)
		{
			foreach (NetworkReader aReader in thePeer.Received((short)NetworkMessageType.EVENT))
			{
				MessageEvent aEvent = new MessageEvent();
				aEvent.Deserialize(aReader);
				if (aEvent.eventId == (int)theEvent && theMatch(aEvent))
				{
					return aEvent;
				}
			}
			return null;
		}
	}
}

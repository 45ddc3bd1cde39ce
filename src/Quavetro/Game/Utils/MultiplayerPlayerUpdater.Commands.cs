using Quavetro.Game.Base;
using Quavetro.Game.Players;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
	public partial class MultiplayerPlayerUpdater : NetworkBehaviour
	{
		#region Lands

		[Command]
		public void CmdAddLand(int player_id, int land_id)
		{
			CallRpcAddLand(player_id, land_id);
		}

		[Command]
		public void CmdRemoveLand(int player_id, int land_id)
		{
			CallRpcRemoveLand(player_id, land_id);
		}

		[Command]
		public void CmdBotAddLand(int bot_id, int land_id)
		{
			CallRpcBotAddLand(bot_id, land_id);
		}

		[Command]
		public void CmdBotRemoveLand(int bot_id, int land_id)
		{
			CallRpcBotRemoveLand(bot_id, land_id);
		}

		#endregion

		#region Players

		[Command]
		public void CmdDeletePlayer(string steamId, bool banned)
		{
			CallRpcDeletePlayer(steamId, banned);
		}

		[Command]
		public void CmdShowPlayerDisconnected(int player_id)
		{
			CallRpcShowPlayerDisconnected(player_id);
		}

		[Command]
		public void CmdUpdatePlayerData(int playerId, int health, int stamina, int hunger)
		{
			CallRpcUpdatePlayerData(playerId, health, stamina, hunger);
		}

		[Command]
		public void CmdUpdatePlayerEffects(int playerId, MultiplayerEffect[] effects)
		{
			CallRpcUpdatePlayerEffects(playerId, effects);
		}

		[Command]
		public void CmdStartStun(int playerId, bool direction)
		{
			CallRpcStartStun(playerId, direction);
		}

		/// <summary>
		/// No game code grants bonuses over the network (there is no ClientRpc for it): the server only logs the request.
		/// </summary>
		[Command]
		public void CmdAddBonus(int playerId, int bonusId, int value, float duration)
		{
			Debug.Log("CmdAddBonus player " + playerId + " bonus " + bonusId + " value " + value + " duration " + duration);
		}

		[Command]
		public void CmdAddPetBonus(int playerId, int bonusId, int value, float duration)
		{
			Debug.Log("CmdAddPetBonus player " + playerId + " bonus " + bonusId + " value " + value + " duration " + duration);
		}

		[Command]
		public void CmdSceneLeave(int playerId, int location, int prevLocation, Vector2 position)
		{
			CallRpcSceneLeave(playerId, location, prevLocation, position);
		}

		[Command]
		public void CmdSceneEnter(int playerId, int location, Vector2 position)
		{
			CallRpcSceneEnter(playerId, location, position);
		}

		[Command]
		public void CmdOnChangeFloor(int playerId, int floorId)
		{
			CallRpcOnChangeFloor(playerId, floorId, playerId);
		}

		[Command]
		public void CmdUpdateSceneOwner(int senderId, int playerId, bool isOwner)
		{
			CallRpcUpdateSceneOwner(senderId, playerId, isOwner);
		}

		[Command]
		public void CmdUpdatePlayerFloor(int playerId, int floor)
		{
			CallRpcUpdatePlayerFloor(playerId, floor);
		}

		[Command]
		public void CmdPlayerMoveStart(int playerId, float begin, float end, float speed)
		{
			CallRpcPlayerMoveStart(playerId, begin, end, speed);
		}

		[Command]
		public void CmdPlayerMoveStop(int playerId, Vector2 position)
		{
			CallRpcPlayerMoveStop(playerId, position);
		}

		[Command]
		public void CmdPlayerAnimationStart(int playerId, int animationId, bool loop, bool flip)
		{
			CallRpcPlayerAnimationStart(playerId, animationId, loop, flip);
		}

		[Command]
		public void CmdPlayerFlip(int playerId, bool flipLeft)
		{
			CallRpcPlayerFlip(playerId, flipLeft);
		}

		[Command]
		public void CmdPlayerSetPosition(int playerId, Vector2 position)
		{
			CallRpcPlayerSetPosition(playerId, position);
		}

		[Command]
		public void CmdOnWeaponChange(int weaponSlotId, int playerId)
		{
			CallRpcOnWeaponChange(weaponSlotId, playerId);
		}

		[Command]
		public void CmdRangedWeaponShot(string bullet_id, float x0, float y0, float x1, float y1, int location, int playerId)
		{
			CallRpcRangedWeaponShot(bullet_id, x0, y0, x1, y1, location, playerId);
		}

		[Command]
		public void CmdCastleWeaponShot(string bullet_id, Vector2 pos0, Vector2 pos1, int location, int playerId)
		{
			CallRpcCastleWeaponShot(bullet_id, pos0, pos1, location, playerId);
		}

		[Command]
		public void CmdPlayerSoulHide(int playerId)
		{
			CallRpcPlayerSoulHide(playerId);
		}

		[Command]
		public void CmdPlayerSoulMoveStart(int playerId, float begin, float end)
		{
			CallRpcPlayerSoulMoveStart(playerId, begin, end);
		}

		[Command]
		public void CmdPlayerSoulMoveStop(int playerId, Vector2 position)
		{
			CallRpcPlayerSoulMoveStop(playerId, position);
		}

		/// <summary>
		/// The server decides who gets the seat: one sitting player per location.
		/// </summary>
		[Command]
		public void CmdPlayerSitdown(int playerId)
		{
			if (Kernel.Multiplayers.CanPlayerSit(playerId))
			{
				CallRpcPlayerSitdownAction(playerId);
			}
			else
			{
				CallRpcPlayerSitdownFail(playerId);
			}
		}

		[Command]
		public void CmdSetPlayerSitting(int playerId, bool isSitting)
		{
			CallRpcSetPlayerSitting(playerId, isSitting);
		}

		[Command]
		public void CmdSetPlayerTrank(string potionId, float workTime, int playerId)
		{
			CallRpcSetPlayerTrank(potionId, workTime, playerId);
		}

		[Command]
		public void CmdSyncTime(int currentTime)
		{
			CallRpcSyncTime(currentTime);
		}

		#endregion

		#region Bots

		[Command]
		public void CmdBotAnimationStart(int botId, int animationId, bool animationLoop, bool animationFlip, int senderId)
		{
			CallRpcBotAnimationStart(botId, animationId, animationLoop, animationFlip, senderId);
		}

		[Command]
		public void CmdBotMoveStart(int botId, float begin, float end, float speed, int animationId, int senderId)
		{
			CallRpcBotMoveStart(botId, begin, end, speed, animationId, senderId);
		}

		[Command]
		public void CmdBotOfflineMoveStart(int botId, float target, float speed, int senderId)
		{
			CallRpcBotOfflineMoveStart(botId, target, speed, senderId);
		}

		[Command]
		public void CmdBotMoveStop(int botId, Vector2 position, int senderId)
		{
			CallRpcBotMoveStop(botId, position, senderId);
		}

		[Command]
		public void CmdBotSceneChange(int botId, int scene, int prevScene, int senderId)
		{
			CallRpcBotSceneChange(botId, scene, prevScene, senderId);
		}

		#endregion

		#region Items

		[Command]
		public void CmdCreatePack(int playerId, string packId, string itemId, int itemCount)
		{
			CallRpcCreatePack(playerId, packId, itemId, itemCount);
		}

		[Command]
		public void CmdDestroyPack(int playerId, string packId)
		{
			CallRpcDestroyPack(playerId, packId);
		}

		[Command]
		public void CmdChangePack(int playerId, string packId, int itemCount, int durability)
		{
			CallRpcChangePack(playerId, packId, itemCount, durability);
		}

		[Command]
		public void CmdPackAddRef(int playerId, string packId)
		{
			CallRpcPackAddRef(playerId, packId);
		}

		[Command]
		public void CmdPackReleaseRef(int playerId, string packId)
		{
			CallRpcPackReleaseRef(playerId, packId);
		}

		[Command]
		public void CmdInventoryCellEvent(int senderId, int storageId, int cellId, string packId)
		{
			CallRpcInventoryCellEvent(senderId, storageId, cellId, packId);
		}

		[Command]
		public void CmdCloseChest(int senderId, int location, int chestId, bool close)
		{
			CallRpcCloseChest(senderId, location, chestId, close);
		}

		/// <summary>
		/// The server gives the loot its id, then every client places it.
		/// </summary>
		[Command]
		public void CmdDropLoot(int playerId, Location location, Vector2 position, string packId, int layer, int viewSet)
		{
			Loots.Loot loot = Kernel.GameSession.Loots.AddLoot(location);
			if (loot == null)
			{
				return;
			}

			CallRpcDropLoot(playerId, location, position, loot.Id, packId, layer, viewSet);
		}

		#endregion

		#region Dungeons

		[Command]
		public void CmdMakeDoor(int playerId, int x, int y)
		{
			CallRpcMakeDoor(playerId, x, y);
		}

		[Command]
		public void CmdLeaveTrace(int playerId, int location, int x, int y)
		{
			CallRpcLeaveTrace(playerId, location, x, y);
		}

		/// <summary>
		/// The first player to reach a sigil gets it: the server takes it out of the dungeon before telling the clients.
		/// </summary>
		[Command]
		public void CmdDungeonGetSigil(int x, int y, int playerId, string sigilId)
		{
			Player player = FindPlayer(playerId);
			if (player == null)
			{
				return;
			}

			Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons[player.Location];
			if (dungeon == null || !dungeon.RemoveSigil(x, y))
			{
				return;
			}

			CallRpcDungeonGetSigil(x, y, playerId, sigilId);
		}

		[Command]
		public void CmdKillCreature(int playerId, int creatureId)
		{
			CallRpcKillCreature(playerId, creatureId);
		}

		#endregion

		#region Journals, mail and stories

		[Command]
		public void CmdJournalRecordCreate(int playerId, ushort journalId, string messageId, ushort theStoryLineId, ushort theStoryTellerId)
		{
			CallRpcJournalRecordCreate(playerId, journalId, messageId, theStoryLineId, theStoryTellerId);
		}

		[Command]
		public void CmdJournalRecordDestroy(int playerId, ushort journalId, string messageId)
		{
			CallRpcJournalRecordDestroy(playerId, journalId, messageId);
		}

		[Command]
		public void CmdJournalRecordExpired(int playerId, ushort journalId, string messageId)
		{
			CallRpcJournalRecordExpired(playerId, journalId, messageId);
		}

		[Command]
		public void CmdJournalRecordComplete(int playerId, ushort journalId, string messageId)
		{
			CallRpcJournalRecordComplete(playerId, journalId, messageId);
		}

		[Command]
		public void CmdMailBoxCreateLetter(int playerId, ushort mailboxId, string messageId)
		{
			CallRpcMailBoxCreateLetter(playerId, mailboxId, messageId);
		}

		[Command]
		public void CmdMailBoxDestroyLetter(int playerId, ushort mailboxId, string messageId)
		{
			CallRpcMailBoxDestroyLetter(playerId, mailboxId, messageId);
		}

		[Command]
		public void CmdStoryTellerEvent(int playerId, ushort storyLineId, uint storyTellerId, string storyId, uint eventId)
		{
			CallRpcStoryTellerEvent(playerId, storyLineId, storyTellerId, storyId, eventId);
		}

		/// <summary>
		/// The server runs the stories: a client's story line starts its tellers there.
		/// </summary>
		[Command]
		public void CmdStartStoryline(int playerId, ushort storyLineId)
		{
			Stories.StoryLine storyLine = Kernel.GameSession.Stories.Get(storyLineId);
			if (storyLine != null)
			{
				storyLine.AutoStart();
			}
		}

		[Command]
		public void CmdContinueStoryline(int playerId, ushort storyLineId, string messageId)
		{
			CallRpcContinueStoryline(playerId, storyLineId, messageId);
		}

		[Command]
		public void CmdStoryTellerContinue(int playerId, string messageId)
		{
			CallRpcStoryTellerContinue(playerId, messageId);
		}

		#endregion
	}
}

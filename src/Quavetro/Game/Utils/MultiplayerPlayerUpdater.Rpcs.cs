using System.Collections.Generic;
using Engine.Geom2d;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
	public partial class MultiplayerPlayerUpdater : NetworkBehaviour
	{
		#region Lands

		[ClientRpc]
		private void RpcAddLand(int player_id, int land_id)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				return;
			}

			Player player = FindPlayer(player_id);
			if (player != null)
			{
				player.AddLand((Land)land_id, false);
			}
		}

		[ClientRpc]
		private void RpcRemoveLand(int player_id, int land_id)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				return;
			}

			Player player = FindPlayer(player_id);
			if (player != null)
			{
				player.RemoveLand((Land)land_id, false);
			}
		}

		[ClientRpc]
		private void RpcBotAddLand(int bot_id, int land_id)
		{
			Bot.BotPlayer bot = FindBot(bot_id);
			if (bot != null)
			{
				bot.AddLand((Land)land_id, false);
			}
		}

		[ClientRpc]
		private void RpcBotRemoveLand(int bot_id, int land_id)
		{
			Bot.BotPlayer bot = FindBot(bot_id);
			if (bot != null)
			{
				bot.RemoveLand((Land)land_id, false);
			}
		}

		#endregion

		#region Players

		/// <summary>
		/// The kicked (or banned) player leaves the game; the others hear of it when its connection drops.
		/// </summary>
		[ClientRpc]
		private void RpcDeletePlayer(string steamId, bool banned)
		{
			ulong id;
			if (!ulong.TryParse(steamId, out id))
			{
				return;
			}

			if (new CSteamID(id) == Kernel.Multiplayers.GetSteamID())
			{
				Kernel.Multiplayers.LeaveLobby();
				MultiplayerManager.ShowError(banned ? "PLAYER_BANNED" : "PLAYER_KICKED");
			}
		}

		/// <summary>
		/// The server has already hidden the lost player (MultiplayerUpdater.OnPlayerDisconnected); the clients do it now.
		/// </summary>
		[ClientRpc]
		private void RpcShowPlayerDisconnected(int player_id)
		{
			MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(player_id);

			if (!Kernel.Multiplayers.IsServer())
			{
				Kernel.Multiplayers.updater.OnPlayerDisconnected(player_id);
			}

			if (data != null)
			{
				Kernel.Multiplayers.ShowPlayerMessage(data, "LEFT_GAME");
			}
		}

		[ClientRpc]
		private void RpcUpdatePlayerData(int playerId, int health, int stamina, int hunger)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			if (player == null)
			{
				return;
			}

			player.Hp = health;
			player.Stamina = stamina;
			player.Satiety = hunger;
		}

		/// <summary>
		/// The remote player's effects become those it sent (null: none).
		/// </summary>
		[ClientRpc]
		private void RpcUpdatePlayerEffects(int playerId, MultiplayerEffect[] effects)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			if (player == null || player.Effects == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.EffectStart);

			List<string> stopped = new List<string>();
			foreach (Rpgs.Effect effect in player.Effects)
			{
				if (!ContainsEffect(effects, effect.DataId) && !stopped.Contains(effect.DataId))
				{
					stopped.Add(effect.DataId);
				}
			}
			foreach (string effectId in stopped)
			{
				player.Effects.StopEffects(effectId);
			}

			if (effects != null)
			{
				foreach (MultiplayerEffect effect in effects)
				{
					if (effect != null && player.Effects.FindLast(effect.effectId) == null)
					{
						player.Effects.StartEffect(effect.effectId, effect.iconId);
					}
				}
			}

			Kernel.Multiplayers.UnBlockEvent(BlockEventID.EffectStart);
		}

		/// <summary>
		/// The remote player is stunned: it stops and faces the blow.
		/// </summary>
		[ClientRpc]
		private void RpcStartStun(int playerId, bool direction)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			ActorBehaviour behaviour = FindPlayerBehaviour(playerId);
			if (behaviour == null)
			{
				return;
			}

			if (behaviour.Mover != null)
			{
				behaviour.Mover.Stop();
				behaviour.Mover.Flip(direction);
			}
			behaviour.UpdateEffectsState();
		}

		[ClientRpc]
		private void RpcSceneLeave(int playerId, int location, int prevLocation, Vector2 position)
		{
			if (Kernel.Multiplayers.GetNetworkID() != playerId)
			{
				Kernel.Multiplayers.updater.OnSceneChange(location, prevLocation, playerId, position.x, position.y);
				return;
			}

			// The server keeps the scene owners of everyone, its own player too.

			MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
			if (Kernel.Multiplayers.IsServer() && data != null)
			{
				data.isChangingScene = true;
				if (data.isSceneOwner)
				{
					Kernel.Multiplayers.updater.FindSceneOwner(prevLocation, playerId);
				}
			}
		}

		[ClientRpc]
		private void RpcSceneEnter(int playerId, int location, Vector2 position)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId && !Kernel.Multiplayers.IsServer())
			{
				return;
			}

			Kernel.Multiplayers.updater.OnSceneEnter(playerId, location, position.x, position.y);
		}

		[ClientRpc]
		private void RpcOnChangeFloor(int playerId, int floorId, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Kernel.Multiplayers.updater.OnChangeFloor(playerId, floorId);
		}

		/// <summary>
		/// The server chose the scene owner; the clients take its word.
		/// </summary>
		[ClientRpc]
		private void RpcUpdateSceneOwner(int senderId, int playerId, bool isOwner)
		{
			if (Kernel.Multiplayers.IsServer())
			{
				return;
			}

			MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
			if (data == null)
			{
				return;
			}

			data.isSceneOwner = isOwner;
			Kernel.Multiplayers.updater.OnChangeFloor(playerId, -1);
		}

		[ClientRpc]
		private void RpcUpdatePlayerFloor(int playerId, int floor)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
			if (data != null)
			{
				data.dungeonFloor = floor;
			}
		}

		[ClientRpc]
		private void RpcPlayerMoveStart(int playerId, float begin, float end, float speed)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			ActorBehaviour behaviour = FindPlayerBehaviour(playerId);
			if (behaviour != null && behaviour.Mover != null)
			{
				StartMove(behaviour.Mover, begin, end, speed);
			}
		}

		[ClientRpc]
		private void RpcPlayerMoveStop(int playerId, Vector2 position)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			SetPlayerPosition(FindPlayer(playerId), position);
		}

		[ClientRpc]
		private void RpcPlayerSetPosition(int playerId, Vector2 position)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			SetPlayerPosition(FindPlayer(playerId), position);
		}

		[ClientRpc]
		private void RpcPlayerAnimationStart(int playerId, int animationId, bool loop, bool flip)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			ActorBehaviour behaviour = FindPlayerBehaviour(playerId);
			if (behaviour != null && behaviour.Animator != null)
			{
				behaviour.Animator.SetAnimation((ActorAnimator.AnimationId)animationId, loop);
				behaviour.Animator.Flip = flip;
			}
		}

		[ClientRpc]
		private void RpcPlayerFlip(int playerId, bool flipLeft)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			ActorBehaviour behaviour = FindPlayerBehaviour(playerId);
			if (behaviour != null && behaviour.Mover != null)
			{
				behaviour.Mover.Flip(flipLeft);
			}
		}

		[ClientRpc]
		private void RpcOnWeaponChange(int weaponSlotId, int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			if (player == null)
			{
				return;
			}

			if (player.Equipment != null)
			{
				player.Equipment.WeaponSlotId = (ushort)weaponSlotId;
			}

			ActorBehaviour behaviour = player.ActorBehaviour;
			if (behaviour != null && behaviour.ActorView != null)
			{
				behaviour.ActorView.InvalidateState();
			}
		}

		[ClientRpc]
		private void RpcRangedWeaponShot(string bullet_id, float x0, float y0, float x1, float y1, int location, int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId || location != (int)Kernel.SceneLoader.location)
			{
				return;
			}

			Kernel.Bullets.RunBullet(bullet_id, new Vector2(x0, y0), new Vector2(x1, y1), 0.0f);
		}

		[ClientRpc]
		private void RpcCastleWeaponShot(string bullet_id, Vector2 pos0, Vector2 pos1, int location, int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId || location != (int)Kernel.SceneLoader.location)
			{
				return;
			}

			Kernel.Bullets.RunBullet(bullet_id, pos0, pos1, 0.7f);
		}

		/// <summary>
		/// The remote player came back to life: its soul fades away (as SoulBehaviour does for the local one).
		/// </summary>
		[ClientRpc]
		private void RpcPlayerSoulHide(int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			SoulBehaviour soul = FindSoul(player);
			if (soul == null)
			{
				return;
			}

			player.Resuscitate();
			player.Soul = null;
			soul.StartHide();
		}

		[ClientRpc]
		private void RpcPlayerSoulMoveStart(int playerId, float begin, float end)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			SoulBehaviour soul = FindSoul(FindPlayer(playerId));
			if (soul != null && soul.SoulMover != null)
			{
				StartMove(soul.SoulMover, begin, end, soul.SoulMover.Speed);
			}
		}

		[ClientRpc]
		private void RpcPlayerSoulMoveStop(int playerId, Vector2 position)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			SoulBehaviour soul = FindSoul(FindPlayer(playerId));
			if (soul != null && soul.SoulMover != null)
			{
				soul.SoulMover.Stop();
				soul.SoulMover.SetPositionEx(position, true);
			}
		}

		/// <summary>
		/// The server granted the seat: the player who asked sits down.
		/// </summary>
		[ClientRpc]
		private void RpcPlayerSitdownAction(int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() != playerId)
			{
				return;
			}

			Kernel.GameSession.Actors.Player.Behaviour.Controller.GetBehaviour<SittingBehaviour>().Sitdown(null);
		}

		[ClientRpc]
		private void RpcPlayerSitdownFail(int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() != playerId)
			{
				return;
			}

			Gui.ButtonsPanel.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer);
		}

		[ClientRpc]
		private void RpcSetPlayerSitting(int playerId, bool isSitting)
		{
			MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
			if (data != null)
			{
				data.isSitting = isSitting;
			}
		}

		[ClientRpc]
		private void RpcSetPlayerTrank(string potionId, float workTime, int playerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			if (player == null || player.Effects == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.EffectStart);
			player.Effects.StartEffect(potionId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.EffectStart);
		}

		/// <summary>
		/// Catches the game clock up with the time sent (the clock never runs back).
		/// </summary>
		[ClientRpc]
		private void RpcSyncTime(int currentTime)
		{
			DayCycleManager gameTimer = Kernel.GameSession.GameTimer;
			if (Kernel.Multiplayers.IsServer() || gameTimer == null)
			{
				return;
			}

			float hours = currentTime - gameTimer.Time;
			if (hours > 0.0f)
			{
				gameTimer.Update(hours * gameTimer.HourLength);
			}
		}

		#endregion

		#region Bots

		[ClientRpc]
		private void RpcBotAnimationStart(int botId, int animationId, bool animationLoop, bool animationFlip, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Bot.BotPlayer bot = FindBot(botId);
			if (bot == null || bot.Behaviour == null || bot.Behaviour.Animator == null)
			{
				return;
			}

			bot.Behaviour.Animator.SetAnimation((ActorAnimator.AnimationId)animationId, animationLoop);
			bot.Behaviour.Animator.Flip = animationFlip;
		}

		[ClientRpc]
		private void RpcBotMoveStart(int botId, float begin, float end, float speed, int animationId, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Bot.BotPlayer bot = FindBot(botId);
			if (bot == null || bot.Behaviour == null || bot.Behaviour.Mover == null)
			{
				return;
			}

			StartMove(bot.Behaviour.Mover, begin, end, speed);
			if (bot.Behaviour.Animator != null)
			{
				bot.Behaviour.Animator.SetAnimation((ActorAnimator.AnimationId)animationId, true);
			}
		}

		[ClientRpc]
		private void RpcBotOfflineMoveStart(int botId, float target, float speed, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Bot.BotPlayer bot = FindBot(botId);
			if (bot != null && bot.Ai != null && bot.Ai.Mover != null)
			{
				bot.Ai.Mover.MoveTo(target, speed);
			}
		}

		[ClientRpc]
		private void RpcBotMoveStop(int botId, Vector2 position, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Bot.BotPlayer bot = FindBot(botId);
			if (bot == null)
			{
				return;
			}

			if (bot.Behaviour != null && bot.Behaviour.Mover != null)
			{
				bot.Behaviour.Mover.Stop();
				bot.Behaviour.Mover.SetPosition(position);
			}
			else
			{
				bot.Position = position;
			}
		}

		[ClientRpc]
		private void RpcBotSceneChange(int botId, int scene, int prevScene, int senderId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Bot.BotPlayer bot = FindBot(botId);
			if (bot != null && bot.Location != (Location)scene)
			{
				bot.Location = (Location)scene;
			}
		}

		#endregion

		#region Items

		[ClientRpc]
		private void RpcCreatePack(int playerId, string packId, string itemId, int itemCount)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId || Kernel.GameSession.Packs.Contains(packId))
			{
				return;
			}

			Kernel.Multiplayers.BlockEvents(true);
			Kernel.GameSession.Packs.Create(itemId, itemCount, packId);
			Kernel.Multiplayers.BlockEvents(false);
		}

		[ClientRpc]
		private void RpcDestroyPack(int playerId, string packId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvents(true);
			Kernel.GameSession.Packs.Destroy(packId);
			Kernel.Multiplayers.BlockEvents(false);
		}

		[ClientRpc]
		private void RpcChangePack(int playerId, string packId, int itemCount, int durability)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Packs.Pack pack = Kernel.GameSession.Packs[packId];
			if (pack == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvents(true);
			if (itemCount > pack.ItemCount)
			{
				pack.Add(itemCount - pack.ItemCount);
			}
			else if (itemCount < pack.ItemCount)
			{
				pack.Remove(pack.ItemCount - itemCount);
			}
			pack.Durability = durability;
			Kernel.Multiplayers.BlockEvents(false);
		}

		[ClientRpc]
		private void RpcPackAddRef(int playerId, string packId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Packs.Pack pack = Kernel.GameSession.Packs[packId];
			if (pack != null)
			{
				Kernel.Multiplayers.BlockEvents(true);
				pack.AddRef();
				Kernel.Multiplayers.BlockEvents(false);
			}
		}

		[ClientRpc]
		private void RpcPackReleaseRef(int playerId, string packId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Packs.Pack pack = Kernel.GameSession.Packs[packId];
			if (pack != null)
			{
				Kernel.Multiplayers.BlockEvents(true);
				pack.ReleaseRef();
				Kernel.Multiplayers.BlockEvents(false);
			}
		}

		[ClientRpc]
		private void RpcInventoryCellEvent(int senderId, int storageId, int cellId, string packId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Storages.Storage storage = Kernel.GameSession.Storages.GetStorage((ushort)storageId);
			Storages.Cell cell = storage != null ? storage.GetCell(cellId) : null;
			if (cell == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockInventoryEvents = true;
			cell.SetPack(packId);
			Kernel.Multiplayers.BlockInventoryEvents = false;
		}

		[ClientRpc]
		private void RpcCloseChest(int senderId, int location, int chestId, bool close)
		{
			if (Kernel.Multiplayers.GetNetworkID() == senderId)
			{
				return;
			}

			Chests.Chest chest = Kernel.GameSession.Chests.GetChest((Location)location, (ushort)chestId);
			if (chest != null)
			{
				Kernel.Multiplayers.BlockEvents(true);
				chest.Closed = close;
				Kernel.Multiplayers.BlockEvents(false);
			}
		}

		#endregion

		#region Dungeons

		[ClientRpc]
		private void RpcDungeonDoorOpen(int playerId, int location, int x, int y, bool open)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId || location != (int)Kernel.SceneLoader.location)
			{
				return;
			}

			Dungeons.DungeonBehaviour behaviour = Kernel.GameSession.Dungeons.Behaviour;
			GameObject door = behaviour != null ? behaviour.GetDoor(new Vector2i(x, y)) : null;
			Entities.DungeonDoor dungeonDoor = door != null ? door.GetComponentInChildren<Entities.DungeonDoor>() : null;
			if (dungeonDoor == null)
			{
				return;
			}

			if (open)
			{
				dungeonDoor.Open(false);
			}
			else
			{
				dungeonDoor.Close(false);
			}
		}

		/// <summary>
		/// Places the three door tiles as Dungeon.MakeDoor does, without sending it back.
		/// </summary>
		[ClientRpc]
		private void RpcMakeDoor(int playerId, int x, int y)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			Dungeons.Dungeon dungeon = player != null ? Kernel.GameSession.Dungeons[player.Location] : null;
			if (dungeon == null)
			{
				return;
			}

			dungeon.PlaceDoor(new Vector2i(x, y));
			dungeon.PlaceDoor(new Vector2i(x, y - 1));
			dungeon.PlaceDoor(new Vector2i(x, y + 1));
		}

		[ClientRpc]
		private void RpcLeaveTrace(int playerId, int location, int x, int y)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons[(Location)location];
			if (dungeon == null || dungeon.GetTrace(x, y))
			{
				return;
			}

			dungeon.SetTrace(x, y, true);

			Dungeons.DungeonBehaviour behaviour = Kernel.GameSession.Dungeons.Behaviour;
			if (behaviour != null && location == (int)Kernel.SceneLoader.location)
			{
				behaviour.CreateTrace(x, y);
			}
		}

		/// <summary>
		/// The sigil leaves every copy of the dungeon; the player who took it gets the item.
		/// </summary>
		[ClientRpc]
		private void RpcDungeonGetSigil(int x, int y, int playerId, string sigilId)
		{
			Player player = FindPlayer(playerId);
			if (player == null)
			{
				return;
			}

			Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons[player.Location];
			if (dungeon != null)
			{
				dungeon.RemoveSigil(x, y);
			}

			Dungeons.DungeonBehaviour behaviour = Kernel.GameSession.Dungeons.Behaviour;
			if (behaviour != null && player.Location == Kernel.SceneLoader.location)
			{
				behaviour.RemoveSigil(x, y);
			}

			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				Kernel.GameSession.Actors.Player.Behaviour.AddItemOrDrop(sigilId);
			}
		}

		[ClientRpc]
		private void RpcKillCreature(int playerId, int creatureId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
			if (creature == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.CreatureDie);
			creature.SilentDie();
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.CreatureDie);

			if (creature.GameObject != null)
			{
				Destroy(creature.GameObject);
			}
		}

		#endregion

		#region Journals, mail and stories

		[ClientRpc]
		private void RpcJournalRecordCreate(int playerId, ushort journalId, string messageId, ushort theStoryLineId, ushort theStoryTellerId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Journals.Journal journal = Kernel.GameSession.Journals.Get(journalId);
			if (journal == null || journal.FindRecord(messageId) != null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.JournalRecordCreate);
			journal.CreateRecord(messageId, theStoryLineId, theStoryTellerId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.JournalRecordCreate);
		}

		[ClientRpc]
		private void RpcJournalRecordDestroy(int playerId, ushort journalId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Journals.Journal journal = Kernel.GameSession.Journals.Get(journalId);
			if (journal == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.JournalRecordDestroy);
			journal.DestroyRecord(messageId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.JournalRecordDestroy);
		}

		[ClientRpc]
		private void RpcJournalRecordExpired(int playerId, ushort journalId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Journals.Journal journal = Kernel.GameSession.Journals.Get(journalId);
			Journals.Record record = journal != null ? journal.FindRecord(messageId) : null;
			if (record == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.JournalRecordExpire);
			journal.RecordExpired(record);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.JournalRecordExpire);
		}

		/// <summary>
		/// MultiplayerManager.OnJournalRecordComplete is held back by the JournalRecordExpire flag.
		/// </summary>
		[ClientRpc]
		private void RpcJournalRecordComplete(int playerId, ushort journalId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Journals.Journal journal = Kernel.GameSession.Journals.Get(journalId);
			if (journal == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.JournalRecordExpire);
			journal.CompleteRecordByMessageId(messageId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.JournalRecordExpire);
		}

		[ClientRpc]
		private void RpcMailBoxCreateLetter(int playerId, ushort mailboxId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			MailBoxes.MailBox mailBox = Kernel.GameSession.MailBoxes.Get(mailboxId);
			if (mailBox == null || mailBox.FindLetter(messageId) != null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.MailBoxLetterCreate);
			mailBox.CreateLetter(messageId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.MailBoxLetterCreate);
		}

		[ClientRpc]
		private void RpcMailBoxDestroyLetter(int playerId, ushort mailboxId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			MailBoxes.MailBox mailBox = Kernel.GameSession.MailBoxes.Get(mailboxId);
			if (mailBox == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.MailBoxLetterDestroy);
			mailBox.DestroyLetter(messageId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.MailBoxLetterDestroy);
		}

		/// <summary>
		/// A teller of the server's stories reached a key: the clients' copy of the teller reaches it too.
		/// </summary>
		[ClientRpc]
		private void RpcStoryTellerEvent(int playerId, ushort storyLineId, uint storyTellerId, string storyId, uint eventId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Stories.StoryLine storyLine = Kernel.GameSession.Stories.Get(storyLineId);
			Stories.StoryTeller teller = storyLine != null ? storyLine[(ushort)storyTellerId] : null;
			if (teller == null)
			{
				return;
			}

			teller.StoryId = storyId;
			teller.KeyEventId = eventId;
			teller.Pause = true;

			Kernel.Multiplayers.BlockEvent(BlockEventID.TellerEvent);
			storyLine.ProcessTellerKey(teller, teller.KeyEvent);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.TellerEvent);
		}

		[ClientRpc]
		private void RpcContinueStoryline(int playerId, ushort storyLineId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Stories.StoryLine storyLine = Kernel.GameSession.Stories.Get(storyLineId);
			if (storyLine == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.ContinueStoryLine);
			storyLine.ContinueStory(messageId);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.ContinueStoryLine);
		}

		/// <summary>
		/// The sender closed a teller's message: its teller (personal or team) goes on here too.
		/// </summary>
		[ClientRpc]
		private void RpcStoryTellerContinue(int playerId, string messageId)
		{
			if (Kernel.Multiplayers.GetNetworkID() == playerId)
			{
				return;
			}

			Player player = FindPlayer(playerId);
			if (player == null)
			{
				return;
			}

			Stories.StoryTeller teller = player.StoryLine != null ? player.StoryLine.FindTellerByActiveMessage(messageId) : null;
			if (teller == null && player.Team != null && player.Team.StoryLine != null)
			{
				teller = player.Team.StoryLine.FindTellerByActiveMessage(messageId);
			}
			if (teller == null)
			{
				return;
			}

			Kernel.Multiplayers.BlockEvent(BlockEventID.ContinueStoryTeller);
			teller.Continue();
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.ContinueStoryTeller);
		}

		#endregion

		#region Helpers

		private Bot.BotPlayer FindBot(int botId)
		{
			if (botId < 0 || botId >= Kernel.GameSession.Actors.Bots.Count)
			{
				return null;
			}

			return Kernel.GameSession.Actors.Bots[botId];
		}

		private ActorBehaviour FindPlayerBehaviour(int playerId)
		{
			Player player = FindPlayer(playerId);

			return player != null ? player.ActorBehaviour : null;
		}

		private static SoulBehaviour FindSoul(Player thePlayer)
		{
			return thePlayer != null && thePlayer.Soul != null ? thePlayer.Soul.GetComponent<SoulBehaviour>() : null;
		}

		/// <summary>
		/// The mover moves by (end - begin) from where it stands: it is put on begin first.
		/// </summary>
		private static void StartMove(ActorMover theMover, float theBegin, float theEnd, float theSpeed)
		{
			theMover.Stop();
			theMover.SetPosition(new Vector2(theBegin, theMover.Position.y));
			theMover.Speed = theSpeed;
			theMover.Start(theBegin, theEnd);
		}

		private static void SetPlayerPosition(Player thePlayer, Vector2 thePosition)
		{
			if (thePlayer == null)
			{
				return;
			}

			ActorBehaviour behaviour = thePlayer.ActorBehaviour;
			if (behaviour != null && behaviour.Mover != null)
			{
				behaviour.Mover.Stop();
				behaviour.Mover.SetPosition(thePosition);
			}
			thePlayer.Position = thePosition;
		}

		private static bool ContainsEffect(MultiplayerEffect[] theEffects, string theEffectId)
		{
			if (theEffects == null)
			{
				return false;
			}

			foreach (MultiplayerEffect effect in theEffects)
			{
				if (effect != null && effect.effectId == theEffectId)
				{
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}

// The UNet weaver half of MultiplayerPlayerUpdater: the hashes the static constructor fills, the Invoke* delegates it
// registers and the Call* wrappers that send a [Command] to the server or a [ClientRpc] to every client.
using Engine.Geom2d;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Quavetro.Game.Statistics;
using Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
	public partial class MultiplayerPlayerUpdater : NetworkBehaviour
	{
		private static int kCmdCmdOpenPortal;
		private static int kCmdCmdUpdateUltimatumTime;
		private static int kCmdCmdUpdateAchievement;
		private static int kCmdCmdAddAchievement;
		private static int kCmdCmdOnPlayerEffectStart;
		private static int kCmdCmdOnPlayerEffectStop;
		private static int kCmdCmdLogItemAdded;
		private static int kCmdCmdOnCastleRobbed;
		private static int kCmdCmdCastleRepair;
		private static int kCmdCmdSetCastleLevel;
		private static int kCmdCmdAddSkillExperience;
		private static int kCmdCmdAddPlayerStat;
		private static int kCmdCmdKillLoserTeams;
		private static int kCmdCmdShowGameStatistics;
		private static int kCmdCmdCloseMessageDialog;
		private static int kCmdCmdActivatePortalFragment;
		private static int kCmdCmdGetTeamTask;
		private static int kCmdCmdGetRavenTask;
		private static int kCmdCmdStartEffect;
		private static int kCmdCmdActivateShield;
		private static int kCmdCmdHit;
		private static int kCmdCmdGivePrize;
		private static int kCmdCmdSetRavenVisible;
		private static int kCmdCmdPlantBorn;
		private static int kCmdCmdPlantRespawn;
		private static int kCmdCmdDungeonDigRock;
		private static int kCmdCmdDungeonPlaceLamp;
		private static int kCmdCmdDungeonChestOpen;
		private static int kCmdCmdDungeonCreateFloorCrack;
		private static int kCmdCmdDungeonHitByRock;
		private static int kCmdCmdCreateTemporaryTroops;
		private static int kCmdCmdCreateTemporaryTroop;
		private static int kCmdCmdCreatureDie;
		private static int kCmdCmdInstantiateCreature;
		private static int kCmdCmdDroughtStart;
		private static int kCmdCmdDroughtStop;
		private static int kCmdCmdTroopKill;
		private static int kCmdCmdTeleportToAsgard;
		private static int kCmdCmdTroopBeBorn;
		private static int kCmdCmdSetCreaturesLevel;
		private static int kCmdCmdCreatureMoveStop;
		private static int kCmdCmdCreatureMoveStart;
		private static int kCmdCmdCreatureMoveStartOffline;
		private static int kCmdCmdCreatureAnimationStart;
		private static int kCmdCmdCreatureHide;
		private static int kCmdCmdCastleHit;
		private static int kCmdCmdHideCreature;
		private static int kCmdCmdDungeonDoorOpen;
		private static int kCmdCmdMakeDoor;
		private static int kCmdCmdJournalRecordCreate;
		private static int kCmdCmdJournalRecordDestroy;
		private static int kCmdCmdJournalRecordExpired;
		private static int kCmdCmdJournalRecordComplete;
		private static int kCmdCmdStoryTellerEvent;
		private static int kCmdCmdStartStoryline;
		private static int kCmdCmdContinueStoryline;
		private static int kCmdCmdMailBoxCreateLetter;
		private static int kCmdCmdMailBoxDestroyLetter;
		private static int kCmdCmdStoryTellerContinue;
		private static int kCmdCmdKillCreature;
		private static int kCmdCmdSyncTime;
		private static int kCmdCmdSceneLeave;
		private static int kCmdCmdSceneEnter;
		private static int kCmdCmdPlayerMoveStart;
		private static int kCmdCmdPlayerMoveStop;
		private static int kCmdCmdPlayerAnimationStart;
		private static int kCmdCmdPlayerFlip;
		private static int kCmdCmdOnWeaponChange;
		private static int kCmdCmdRangedWeaponShot;
		private static int kCmdCmdCastleWeaponShot;
		private static int kCmdCmdPlayerSetPosition;
		private static int kCmdCmdPlayerSoulHide;
		private static int kCmdCmdPlayerSoulMoveStart;
		private static int kCmdCmdPlayerSoulMoveStop;
		private static int kCmdCmdBotAnimationStart;
		private static int kCmdCmdBotMoveStart;
		private static int kCmdCmdBotOfflineMoveStart;
		private static int kCmdCmdBotMoveStop;
		private static int kCmdCmdBotSceneChange;
		private static int kCmdCmdPlayerSitdown;
		private static int kCmdCmdSetPlayerSitting;
		private static int kCmdCmdSetPlayerTrank;
		private static int kCmdCmdLeaveTrace;
		private static int kCmdCmdCloseChest;
		private static int kCmdCmdInventoryCellEvent;
		private static int kCmdCmdOnChangeFloor;
		private static int kCmdCmdUpdateSceneOwner;
		private static int kCmdCmdUpdatePlayerFloor;
		private static int kCmdCmdBotAddLand;
		private static int kCmdCmdBotRemoveLand;
		private static int kCmdCmdAddLand;
		private static int kCmdCmdRemoveLand;
		private static int kCmdCmdDeletePlayer;
		private static int kCmdCmdShowPlayerDisconnected;
		private static int kCmdCmdUpdatePlayerEffects;
		private static int kCmdCmdUpdatePlayerData;
		private static int kCmdCmdStartStun;
		private static int kCmdCmdAddBonus;
		private static int kCmdCmdAddPetBonus;
		private static int kCmdCmdCreatePack;
		private static int kCmdCmdPackAddRef;
		private static int kCmdCmdPackReleaseRef;
		private static int kCmdCmdDestroyPack;
		private static int kCmdCmdChangePack;
		private static int kCmdCmdDungeonGetSigil;
		private static int kCmdCmdDropLoot;
		private static int kCmdCmdSetTrap;
		private static int kCmdCmdTryTakeTrap;
		private static int kCmdCmdTakeTrapFailed;
		private static int kCmdCmdRemoveTrap;
		private static int kCmdCmdRemoveLoot;
		private static int kCmdCmdResourceTransactionDone;
		private static int kCmdCmdRequestResourceTransaction;

		private static int kRpcRpcOpenPortal;
		private static int kRpcRpcUpdateUltimatumTime;
		private static int kRpcRpcAddAchievement;
		private static int kRpcRpcOnPlayerEffectStart;
		private static int kRpcRpcOnPlayerEffectStop;
		private static int kRpcRpcLogItemAdded;
		private static int kRpcRpcOnCastleRobbed;
		private static int kRpcRpcCastleRepair;
		private static int kRpcRpcSetCastleLevel;
		private static int kRpcRpcAddSkillExperience;
		private static int kRpcRpcAddPlayerStat;
		private static int kRpcRpcShowGameStatistics;
		private static int kRpcRpcCloseMessageDialog;
		private static int kRpcRpcActivatePortalFragment;
		private static int kRpcRpcGetTeamTask;
		private static int kRpcRpcGetRavenTask;
		private static int kRpcRpcStartEffect;
		private static int kRpcRpcActivateShield;
		private static int kRpcRpcHit;
		private static int kRpcRpcGivePrize;
		private static int kRpcRpcSetRavenVisible;
		private static int kRpcRpcPlantBorn;
		private static int kRpcRpcPlantRespawn;
		private static int kRpcRpcDungeonDigRock;
		private static int kRpcRpcDungeonPlaceLamp;
		private static int kRpcRpcDungeonChestOpen;
		private static int kRpcRpcDungeonCreateFloorCrack;
		private static int kRpcRpcDungeonHitByRock;
		private static int kRpcRpcUpdateFlora;
		private static int kRpcRpcCreateTemporaryTroops;
		private static int kRpcRpcCreateTemporaryTroop;
		private static int kRpcRpcCreatureDie;
		private static int kRpcRpcInstantiateCreature;
		private static int kRpcRpcDroughtStart;
		private static int kRpcRpcDroughtStop;
		private static int kRpcRpcTroopKill;
		private static int kRpcRpcTeleportToAsgard;
		private static int kRpcRpcTroopBeBorn;
		private static int kRpcRpcSetCreaturesLevel;
		private static int kRpcRpcCreatureMoveStop;
		private static int kRpcRpcCreatureMoveStart;
		private static int kRpcRpcCreatureMoveStartOffline;
		private static int kRpcRpcCreatureAnimationStart;
		private static int kRpcRpcCreatureHide;
		private static int kRpcRpcEarthQuakeWarning;
		private static int kRpcRpcEarthQuake;
		private static int kRpcRpcCastleHit;
		private static int kRpcRpcHideCreature;
		private static int kRpcRpcDungeonDoorOpen;
		private static int kRpcRpcMakeDoor;
		private static int kRpcRpcJournalRecordCreate;
		private static int kRpcRpcJournalRecordDestroy;
		private static int kRpcRpcJournalRecordExpired;
		private static int kRpcRpcJournalRecordComplete;
		private static int kRpcRpcStoryTellerEvent;
		private static int kRpcRpcContinueStoryline;
		private static int kRpcRpcMailBoxCreateLetter;
		private static int kRpcRpcMailBoxDestroyLetter;
		private static int kRpcRpcStoryTellerContinue;
		private static int kRpcRpcKillCreature;
		private static int kRpcRpcSyncTime;
		private static int kRpcRpcSceneLeave;
		private static int kRpcRpcSceneEnter;
		private static int kRpcRpcPlayerMoveStart;
		private static int kRpcRpcPlayerMoveStop;
		private static int kRpcRpcPlayerAnimationStart;
		private static int kRpcRpcPlayerFlip;
		private static int kRpcRpcOnWeaponChange;
		private static int kRpcRpcRangedWeaponShot;
		private static int kRpcRpcCastleWeaponShot;
		private static int kRpcRpcPlayerSetPosition;
		private static int kRpcRpcPlayerSoulHide;
		private static int kRpcRpcPlayerSoulMoveStart;
		private static int kRpcRpcPlayerSoulMoveStop;
		private static int kRpcRpcBotAnimationStart;
		private static int kRpcRpcBotMoveStart;
		private static int kRpcRpcBotOfflineMoveStart;
		private static int kRpcRpcBotMoveStop;
		private static int kRpcRpcBotSceneChange;
		private static int kRpcRpcPlayerSitdownAction;
		private static int kRpcRpcPlayerSitdownFail;
		private static int kRpcRpcSetPlayerSitting;
		private static int kRpcRpcSetPlayerTrank;
		private static int kRpcRpcLeaveTrace;
		private static int kRpcRpcDeletePlayer;
		private static int kRpcRpcCloseChest;
		private static int kRpcRpcInventoryCellEvent;
		private static int kRpcRpcOnChangeFloor;
		private static int kRpcRpcUpdateSceneOwner;
		private static int kRpcRpcUpdatePlayerFloor;
		private static int kRpcRpcBotAddLand;
		private static int kRpcRpcBotRemoveLand;
		private static int kRpcRpcAddLand;
		private static int kRpcRpcRemoveLand;
		private static int kRpcRpcShowPlayerDisconnected;
		private static int kRpcRpcUpdatePlayerEffects;
		private static int kRpcRpcUpdatePlayerData;
		private static int kRpcRpcStartStun;
		private static int kRpcRpcCreatePack;
		private static int kRpcRpcPackAddRef;
		private static int kRpcRpcPackReleaseRef;
		private static int kRpcRpcDestroyPack;
		private static int kRpcRpcChangePack;
		private static int kRpcRpcDungeonGetSigil;
		private static int kRpcRpcDropLoot;
		private static int kRpcRpcSetTrap;
		private static int kRpcRpcTakeTrap;
		private static int kRpcRpcRemoveTrap;
		private static int kRpcRpcRemoveLoot;
		private static int kRpcRpcResourceTransaction;

		public void CallCmdOpenPortal(int playerId, int teamId, Location location, Vector2i position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOpenPortal called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOpenPortal(playerId, teamId, location, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOpenPortal);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write((int)location);
			GeneratedNetworkCode._WriteVector2i_None(networkWriter, position);
			base.SendCommandInternal(networkWriter, 0, "CmdOpenPortal");
		}

		public void CallCmdUpdateUltimatumTime(uint recordId, int teamId, int time)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdUpdateUltimatumTime called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdUpdateUltimatumTime(recordId, teamId, time);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateUltimatumTime);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32(recordId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.WritePackedUInt32((uint)time);
			base.SendCommandInternal(networkWriter, 0, "CmdUpdateUltimatumTime");
		}

		public void CallCmdUpdateAchievement(int playerId, AchievmentType type, int value)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdUpdateAchievement called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdUpdateAchievement(playerId, type, value);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateAchievement);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)type);
			networkWriter.WritePackedUInt32((uint)value);
			base.SendCommandInternal(networkWriter, 0, "CmdUpdateAchievement");
		}

		public void CallCmdAddAchievement(int playerId, AchievmentType type, int value)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddAchievement called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddAchievement(playerId, type, value);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddAchievement);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)type);
			networkWriter.WritePackedUInt32((uint)value);
			base.SendCommandInternal(networkWriter, 0, "CmdAddAchievement");
		}

		public void CallCmdOnPlayerEffectStart(int playerId, string effectId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOnPlayerEffectStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOnPlayerEffectStart(playerId, effectId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOnPlayerEffectStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(effectId);
			base.SendCommandInternal(networkWriter, 0, "CmdOnPlayerEffectStart");
		}

		public void CallCmdOnPlayerEffectStop(int playerId, string effectId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOnPlayerEffectStop called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOnPlayerEffectStop(playerId, effectId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOnPlayerEffectStop);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(effectId);
			base.SendCommandInternal(networkWriter, 0, "CmdOnPlayerEffectStop");
		}

		public void CallCmdLogItemAdded(int senderId, int teamId, string itemId, int itemCount)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdLogItemAdded called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdLogItemAdded(senderId, teamId, itemId, itemCount);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdLogItemAdded);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write(itemId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			base.SendCommandInternal(networkWriter, 0, "CmdLogItemAdded");
		}

		public void CallCmdOnCastleRobbed(int senderId, int teamId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOnCastleRobbed called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOnCastleRobbed(senderId, teamId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOnCastleRobbed);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)teamId);
			base.SendCommandInternal(networkWriter, 0, "CmdOnCastleRobbed");
		}

		public void CallCmdCastleRepair(int senderId, Land land)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdCastleRepair called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdCastleRepair(senderId, land);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdCastleRepair);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.Write((int)land);
			base.SendCommandInternal(networkWriter, 0, "CmdCastleRepair");
		}

		public void CallCmdSetCastleLevel(int senderId, Land land, CastlePartType partType, int level)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSetCastleLevel called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSetCastleLevel(senderId, land, partType, level);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetCastleLevel);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.Write((int)land);
			networkWriter.Write((int)partType);
			networkWriter.WritePackedUInt32((uint)level);
			base.SendCommandInternal(networkWriter, 0, "CmdSetCastleLevel");
		}

		public void CallCmdAddSkillExperience(int senderId, ulong playerId, SkillType skillId, int value)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddSkillExperience called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddSkillExperience(senderId, playerId, skillId, value);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddSkillExperience);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt64(playerId);
			networkWriter.Write((int)skillId);
			networkWriter.WritePackedUInt32((uint)value);
			base.SendCommandInternal(networkWriter, 0, "CmdAddSkillExperience");
		}

		public void CallCmdAddPlayerStat(int senderId, ulong playerId, ActorStatistic.StatId statId, int value)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddPlayerStat called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddPlayerStat(senderId, playerId, statId, value);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddPlayerStat);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt64(playerId);
			networkWriter.Write((int)statId);
			networkWriter.WritePackedUInt32((uint)value);
			base.SendCommandInternal(networkWriter, 0, "CmdAddPlayerStat");
		}

		public void CallCmdKillLoserTeams()
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdKillLoserTeams called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdKillLoserTeams();
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdKillLoserTeams);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			base.SendCommandInternal(networkWriter, 0, "CmdKillLoserTeams");
		}

		public void CallCmdShowGameStatistics(int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdShowGameStatistics called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdShowGameStatistics(playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdShowGameStatistics);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdShowGameStatistics");
		}

		public void CallCmdCloseMessageDialog(int playerId, string messageId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdCloseMessageDialog called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdCloseMessageDialog(playerId, messageId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdCloseMessageDialog);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(messageId);
			base.SendCommandInternal(networkWriter, 0, "CmdCloseMessageDialog");
		}

		public void CallCmdActivatePortalFragment(int playerId, ushort teamId, string fragmentId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdActivatePortalFragment called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdActivatePortalFragment(playerId, teamId, fragmentId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdActivatePortalFragment);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write(fragmentId);
			base.SendCommandInternal(networkWriter, 0, "CmdActivatePortalFragment");
		}

		public void CallCmdGetTeamTask(int playerId, string storyTellerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdGetTeamTask called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdGetTeamTask(playerId, storyTellerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdGetTeamTask);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(storyTellerId);
			base.SendCommandInternal(networkWriter, 0, "CmdGetTeamTask");
		}

		public void CallCmdGetRavenTask(int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdGetRavenTask called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdGetRavenTask(playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdGetRavenTask);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdGetRavenTask");
		}

		public void CallCmdStartEffect(int playerId, MultiplayerEntity entity, string effectId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdStartEffect called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdStartEffect(playerId, entity, effectId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdStartEffect);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			GeneratedNetworkCode._WriteMultiplayerEntity_None(networkWriter, entity);
			networkWriter.Write(effectId);
			base.SendCommandInternal(networkWriter, 0, "CmdStartEffect");
		}

		public void CallCmdActivateShield(int playerId, bool shieldState)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdActivateShield called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdActivateShield(playerId, shieldState);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdActivateShield);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(shieldState);
			base.SendCommandInternal(networkWriter, 0, "CmdActivateShield");
		}

		public void CallCmdHit(int playerId, MultiplayerHit multiplayerHit, MultiplayerEntity multiplayerTarget)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdHit called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdHit(playerId, multiplayerHit, multiplayerTarget);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdHit);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			GeneratedNetworkCode._WriteMultiplayerHit_None(networkWriter, multiplayerHit);
			GeneratedNetworkCode._WriteMultiplayerEntity_None(networkWriter, multiplayerTarget);
			base.SendCommandInternal(networkWriter, 0, "CmdHit");
		}

		public void CallCmdGivePrize(int playerId, string prizeItemId, int prizeItemCount, int prizeMoney)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdGivePrize called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdGivePrize(playerId, prizeItemId, prizeItemCount, prizeMoney);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdGivePrize);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(prizeItemId);
			networkWriter.WritePackedUInt32((uint)prizeItemCount);
			networkWriter.WritePackedUInt32((uint)prizeMoney);
			base.SendCommandInternal(networkWriter, 0, "CmdGivePrize");
		}

		public void CallCmdSetRavenVisible(int land, bool isVisible)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSetRavenVisible called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSetRavenVisible(land, isVisible);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetRavenVisible);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)land);
			networkWriter.Write(isVisible);
			base.SendCommandInternal(networkWriter, 0, "CmdSetRavenVisible");
		}

		public void CallCmdPlantBorn(int playerId, int location, uint plantId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlantBorn called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlantBorn(playerId, location, plantId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlantBorn);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32(plantId);
			base.SendCommandInternal(networkWriter, 0, "CmdPlantBorn");
		}

		public void CallCmdMailBoxDestroyLetter(int playerId, ushort mailboxId, string messageId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdMailBoxDestroyLetter called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdMailBoxDestroyLetter(playerId, mailboxId, messageId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdMailBoxDestroyLetter);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)mailboxId);
			networkWriter.Write(messageId);
			base.SendCommandInternal(networkWriter, 0, "CmdMailBoxDestroyLetter");
		}

		public void CallCmdStoryTellerContinue(int playerId, string messageId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdStoryTellerContinue called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdStoryTellerContinue(playerId, messageId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdStoryTellerContinue);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(messageId);
			base.SendCommandInternal(networkWriter, 0, "CmdStoryTellerContinue");
		}

		public void CallCmdKillCreature(int playerId, int creatureId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdKillCreature called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdKillCreature(playerId, creatureId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdKillCreature);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)creatureId);
			base.SendCommandInternal(networkWriter, 0, "CmdKillCreature");
		}

		public void CallCmdSyncTime(int currentTime)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSyncTime called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSyncTime(currentTime);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSyncTime);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)currentTime);
			base.SendCommandInternal(networkWriter, 0, "CmdSyncTime");
		}

		public void CallCmdSceneLeave(int playerId, int location, int prevLocation, Vector2 position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSceneLeave called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSceneLeave(playerId, location, prevLocation, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSceneLeave);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32((uint)prevLocation);
			networkWriter.Write(position);
			base.SendCommandInternal(networkWriter, 0, "CmdSceneLeave");
		}

		public void CallCmdSceneEnter(int playerId, int location, Vector2 position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSceneEnter called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSceneEnter(playerId, location, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSceneEnter);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.Write(position);
			base.SendCommandInternal(networkWriter, 0, "CmdSceneEnter");
		}

		public void CallCmdPlayerMoveStart(int playerId, float begin, float end, float speed)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerMoveStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerMoveStart(playerId, begin, end, speed);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerMoveStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(begin);
			networkWriter.Write(end);
			networkWriter.Write(speed);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerMoveStart");
		}

		public void CallCmdPlayerMoveStop(int playerId, Vector2 position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerMoveStop called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerMoveStop(playerId, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerMoveStop);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(position);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerMoveStop");
		}

		public void CallCmdPlayerAnimationStart(int playerId, int animationId, bool loop, bool flip)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerAnimationStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerAnimationStart(playerId, animationId, loop, flip);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerAnimationStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)animationId);
			networkWriter.Write(loop);
			networkWriter.Write(flip);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerAnimationStart");
		}

		public void CallCmdPlayerFlip(int playerId, bool flipLeft)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerFlip called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerFlip(playerId, flipLeft);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerFlip);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(flipLeft);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerFlip");
		}

		public void CallCmdOnWeaponChange(int weaponSlotId, int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOnWeaponChange called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOnWeaponChange(weaponSlotId, playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOnWeaponChange);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)weaponSlotId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdOnWeaponChange");
		}

		public void CallCmdRangedWeaponShot(string bullet_id, float x0, float y0, float x1, float y1, int location, int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdRangedWeaponShot called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdRangedWeaponShot(bullet_id, x0, y0, x1, y1, location, playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdRangedWeaponShot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(bullet_id);
			networkWriter.Write(x0);
			networkWriter.Write(y0);
			networkWriter.Write(x1);
			networkWriter.Write(y1);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdRangedWeaponShot");
		}

		public void CallCmdCastleWeaponShot(string bullet_id, Vector2 pos0, Vector2 pos1, int location, int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdCastleWeaponShot called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdCastleWeaponShot(bullet_id, pos0, pos1, location, playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdCastleWeaponShot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(bullet_id);
			networkWriter.Write(pos0);
			networkWriter.Write(pos1);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdCastleWeaponShot");
		}

		public void CallCmdPlayerSetPosition(int playerId, Vector2 position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerSetPosition called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerSetPosition(playerId, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerSetPosition);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(position);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerSetPosition");
		}

		public void CallCmdPlayerSoulHide(int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerSoulHide called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerSoulHide(playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerSoulHide);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerSoulHide");
		}

		public void CallCmdPlayerSoulMoveStart(int playerId, float begin, float end)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerSoulMoveStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerSoulMoveStart(playerId, begin, end);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerSoulMoveStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(begin);
			networkWriter.Write(end);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerSoulMoveStart");
		}

		public void CallCmdPlayerSoulMoveStop(int playerId, Vector2 position)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerSoulMoveStop called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerSoulMoveStop(playerId, position);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerSoulMoveStop);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(position);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerSoulMoveStop");
		}

		public void CallCmdBotAnimationStart(int botId, int animationId, bool animationLoop, bool animationFlip, int senderId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotAnimationStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotAnimationStart(botId, animationId, animationLoop, animationFlip, senderId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotAnimationStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)botId);
			networkWriter.WritePackedUInt32((uint)animationId);
			networkWriter.Write(animationLoop);
			networkWriter.Write(animationFlip);
			networkWriter.WritePackedUInt32((uint)senderId);
			base.SendCommandInternal(networkWriter, 0, "CmdBotAnimationStart");
		}

		public void CallCmdBotMoveStart(int botId, float begin, float end, float speed, int animationId, int senderId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotMoveStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotMoveStart(botId, begin, end, speed, animationId, senderId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotMoveStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)botId);
			networkWriter.Write(begin);
			networkWriter.Write(end);
			networkWriter.Write(speed);
			networkWriter.WritePackedUInt32((uint)animationId);
			networkWriter.WritePackedUInt32((uint)senderId);
			base.SendCommandInternal(networkWriter, 0, "CmdBotMoveStart");
		}

		public void CallCmdBotOfflineMoveStart(int botId, float target, float speed, int senderId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotOfflineMoveStart called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotOfflineMoveStart(botId, target, speed, senderId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotOfflineMoveStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)botId);
			networkWriter.Write(target);
			networkWriter.Write(speed);
			networkWriter.WritePackedUInt32((uint)senderId);
			base.SendCommandInternal(networkWriter, 0, "CmdBotOfflineMoveStart");
		}

		public void CallCmdBotMoveStop(int botId, Vector2 position, int senderId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotMoveStop called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotMoveStop(botId, position, senderId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotMoveStop);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)botId);
			networkWriter.Write(position);
			networkWriter.WritePackedUInt32((uint)senderId);
			base.SendCommandInternal(networkWriter, 0, "CmdBotMoveStop");
		}

		public void CallCmdBotSceneChange(int botId, int scene, int prevScene, int senderId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotSceneChange called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotSceneChange(botId, scene, prevScene, senderId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotSceneChange);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)botId);
			networkWriter.WritePackedUInt32((uint)scene);
			networkWriter.WritePackedUInt32((uint)prevScene);
			networkWriter.WritePackedUInt32((uint)senderId);
			base.SendCommandInternal(networkWriter, 0, "CmdBotSceneChange");
		}

		public void CallCmdPlayerSitdown(int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPlayerSitdown called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPlayerSitdown(playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPlayerSitdown);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdPlayerSitdown");
		}

		public void CallCmdSetPlayerSitting(int playerId, bool isSitting)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSetPlayerSitting called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSetPlayerSitting(playerId, isSitting);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetPlayerSitting);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(isSitting);
			base.SendCommandInternal(networkWriter, 0, "CmdSetPlayerSitting");
		}

		public void CallCmdSetPlayerTrank(string potionId, float workTime, int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSetPlayerTrank called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSetPlayerTrank(potionId, workTime, playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetPlayerTrank);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(potionId);
			networkWriter.Write(workTime);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdSetPlayerTrank");
		}

		public void CallCmdLeaveTrace(int playerId, int location, int x, int y)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdLeaveTrace called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdLeaveTrace(playerId, location, x, y);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdLeaveTrace);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32((uint)x);
			networkWriter.WritePackedUInt32((uint)y);
			base.SendCommandInternal(networkWriter, 0, "CmdLeaveTrace");
		}

		public void CallCmdCloseChest(int senderId, int location, int chestId, bool close)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdCloseChest called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdCloseChest(senderId, location, chestId, close);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdCloseChest);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)location);
			networkWriter.WritePackedUInt32((uint)chestId);
			networkWriter.Write(close);
			base.SendCommandInternal(networkWriter, 0, "CmdCloseChest");
		}

		public void CallCmdInventoryCellEvent(int senderId, int storageId, int cellId, string packId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdInventoryCellEvent called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdInventoryCellEvent(senderId, storageId, cellId, packId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdInventoryCellEvent);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)storageId);
			networkWriter.WritePackedUInt32((uint)cellId);
			networkWriter.Write(packId);
			base.SendCommandInternal(networkWriter, 0, "CmdInventoryCellEvent");
		}

		public void CallCmdOnChangeFloor(int playerId, int floorId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdOnChangeFloor called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdOnChangeFloor(playerId, floorId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdOnChangeFloor);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)floorId);
			base.SendCommandInternal(networkWriter, 0, "CmdOnChangeFloor");
		}

		public void CallCmdUpdateSceneOwner(int senderId, int playerId, bool isOwner)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdUpdateSceneOwner called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdUpdateSceneOwner(senderId, playerId, isOwner);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateSceneOwner);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(isOwner);
			base.SendCommandInternal(networkWriter, 0, "CmdUpdateSceneOwner");
		}

		public void CallCmdBotAddLand(int bot_id, int land_id)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotAddLand called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotAddLand(bot_id, land_id);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotAddLand);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)bot_id);
			networkWriter.WritePackedUInt32((uint)land_id);
			base.SendCommandInternal(networkWriter, 0, "CmdBotAddLand");
		}

		public void CallCmdBotRemoveLand(int bot_id, int land_id)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdBotRemoveLand called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdBotRemoveLand(bot_id, land_id);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdBotRemoveLand);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)bot_id);
			networkWriter.WritePackedUInt32((uint)land_id);
			base.SendCommandInternal(networkWriter, 0, "CmdBotRemoveLand");
		}

		public void CallCmdAddLand(int player_id, int land_id)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddLand called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddLand(player_id, land_id);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddLand);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)player_id);
			networkWriter.WritePackedUInt32((uint)land_id);
			base.SendCommandInternal(networkWriter, 0, "CmdAddLand");
		}

		public void CallRpcShowPlayerDisconnected(int player_id)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcShowPlayerDisconnected called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcShowPlayerDisconnected);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)player_id);
			SendRPCInternal(networkWriter, 0, "RpcShowPlayerDisconnected");
		}

		public void CallRpcUpdatePlayerEffects(int playerId, MultiplayerEffect[] effects)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcUpdatePlayerEffects called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcUpdatePlayerEffects);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			GeneratedNetworkCode._WriteArrayMultiplayerEffect_None(networkWriter, effects);
			SendRPCInternal(networkWriter, 0, "RpcUpdatePlayerEffects");
		}

		public void CallRpcUpdatePlayerData(int playerId, int health, int stamina, int hunger)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcUpdatePlayerData called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcUpdatePlayerData);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)health);
			networkWriter.WritePackedUInt32((uint)stamina);
			networkWriter.WritePackedUInt32((uint)hunger);
			SendRPCInternal(networkWriter, 0, "RpcUpdatePlayerData");
		}

		public void CallRpcStartStun(int playerId, bool direction)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcStartStun called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcStartStun);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(direction);
			SendRPCInternal(networkWriter, 0, "RpcStartStun");
		}

		public void CallRpcCreatePack(int playerId, string packId, string itemId, int itemCount)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcCreatePack called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcCreatePack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			networkWriter.Write(itemId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			SendRPCInternal(networkWriter, 0, "RpcCreatePack");
		}

		public void CallRpcPackAddRef(int playerId, string packId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcPackAddRef called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcPackAddRef);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			SendRPCInternal(networkWriter, 0, "RpcPackAddRef");
		}

		public void CallRpcPackReleaseRef(int playerId, string packId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcPackReleaseRef called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcPackReleaseRef);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			SendRPCInternal(networkWriter, 0, "RpcPackReleaseRef");
		}

		public void CallRpcDestroyPack(int playerId, string packId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcDestroyPack called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcDestroyPack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			SendRPCInternal(networkWriter, 0, "RpcDestroyPack");
		}

		public void CallRpcChangePack(int playerId, string packId, int itemCount, int durability)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcChangePack called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcChangePack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			networkWriter.WritePackedUInt32((uint)durability);
			SendRPCInternal(networkWriter, 0, "RpcChangePack");
		}

		public void CallRpcDungeonGetSigil(int x, int y, int playerId, string sigilId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcDungeonGetSigil called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonGetSigil);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)x);
			networkWriter.WritePackedUInt32((uint)y);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(sigilId);
			SendRPCInternal(networkWriter, 0, "RpcDungeonGetSigil");
		}

		public void CallRpcDropLoot(int playerId, Location location, Vector2 position, int lootId, string packId, int layer, int viewSet)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcDropLoot called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcDropLoot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.Write(position);
			networkWriter.WritePackedUInt32((uint)lootId);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)layer);
			networkWriter.WritePackedUInt32((uint)viewSet);
			SendRPCInternal(networkWriter, 0, "RpcDropLoot");
		}

		public void CallRpcActivatePortalFragment(int playerId, ushort teamId, string fragmentId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcActivatePortalFragment called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcActivatePortalFragment);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write(fragmentId);
			SendRPCInternal(networkWriter, 0, "RpcActivatePortalFragment");
		}

		public void CallRpcAddAchievement(int playerId, AchievmentType type, int value)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcAddAchievement called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcAddAchievement);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)type);
			networkWriter.WritePackedUInt32((uint)value);
			SendRPCInternal(networkWriter, 0, "RpcAddAchievement");
		}

		public void CallRpcAddPlayerStat(int senderId, ulong playerId, ActorStatistic.StatId statId, int value)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcAddPlayerStat called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcAddPlayerStat);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt64(playerId);
			networkWriter.Write((int)statId);
			networkWriter.WritePackedUInt32((uint)value);
			SendRPCInternal(networkWriter, 0, "RpcAddPlayerStat");
		}

		public void CallRpcAddSkillExperience(int senderId, ulong playerId, SkillType skillId, int value)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcAddSkillExperience called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcAddSkillExperience);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt64(playerId);
			networkWriter.Write((int)skillId);
			networkWriter.WritePackedUInt32((uint)value);
			SendRPCInternal(networkWriter, 0, "RpcAddSkillExperience");
		}

		public void CallRpcCastleRepair(int senderId, Land land)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcCastleRepair called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcCastleRepair);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.Write((int)land);
			SendRPCInternal(networkWriter, 0, "RpcCastleRepair");
		}

		public void CallRpcCloseMessageDialog(int playerId, string messageId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcCloseMessageDialog called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcCloseMessageDialog);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(messageId);
			SendRPCInternal(networkWriter, 0, "RpcCloseMessageDialog");
		}

		public void CallRpcGetRavenTask(int playerId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcGetRavenTask called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcGetRavenTask);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			SendRPCInternal(networkWriter, 0, "RpcGetRavenTask");
		}

		public void CallRpcGetTeamTask(int playerId, string storyTellerId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcGetTeamTask called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcGetTeamTask);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(storyTellerId);
			SendRPCInternal(networkWriter, 0, "RpcGetTeamTask");
		}

		public void CallRpcLogItemAdded(int senderId, int teamId, string itemId, int itemCount)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcLogItemAdded called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcLogItemAdded);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write(itemId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			SendRPCInternal(networkWriter, 0, "RpcLogItemAdded");
		}

		public void CallRpcOnCastleRobbed(int senderId, int teamId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcOnCastleRobbed called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcOnCastleRobbed);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.WritePackedUInt32((uint)teamId);
			SendRPCInternal(networkWriter, 0, "RpcOnCastleRobbed");
		}

		public void CallRpcOnPlayerEffectStart(int playerId, string effectId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcOnPlayerEffectStart called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcOnPlayerEffectStart);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(effectId);
			SendRPCInternal(networkWriter, 0, "RpcOnPlayerEffectStart");
		}

		public void CallRpcOnPlayerEffectStop(int playerId, string effectId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcOnPlayerEffectStop called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcOnPlayerEffectStop);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(effectId);
			SendRPCInternal(networkWriter, 0, "RpcOnPlayerEffectStop");
		}

		public void CallRpcOpenPortal(int playerId, int teamId, Location location, Vector2i position)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcOpenPortal called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcOpenPortal);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.Write((int)location);
			GeneratedNetworkCode._WriteVector2i_None(networkWriter, position);
			SendRPCInternal(networkWriter, 0, "RpcOpenPortal");
		}

		public void CallRpcRemoveLoot(Location location, int lootId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcRemoveLoot called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcRemoveLoot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)lootId);
			SendRPCInternal(networkWriter, 0, "RpcRemoveLoot");
		}

		public void CallRpcRemoveTrap(int playerId, Location location, int trapId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcRemoveTrap called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcRemoveTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)trapId);
			SendRPCInternal(networkWriter, 0, "RpcRemoveTrap");
		}

		public void CallRpcResourceTransaction(int playerId, bool isTransactionAllowed)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcResourceTransaction called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcResourceTransaction);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(isTransactionAllowed);
			SendRPCInternal(networkWriter, 0, "RpcResourceTransaction");
		}

		public void CallRpcSetCastleLevel(int senderId, Land land, CastlePartType partType, int level)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcSetCastleLevel called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetCastleLevel);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)senderId);
			networkWriter.Write((int)land);
			networkWriter.Write((int)partType);
			networkWriter.WritePackedUInt32((uint)level);
			SendRPCInternal(networkWriter, 0, "RpcSetCastleLevel");
		}

		public void CallRpcSetTrap(int playerId, Vector2 position, int trapId, string packId, int layer)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcSetTrap called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(position);
			networkWriter.WritePackedUInt32((uint)trapId);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)layer);
			SendRPCInternal(networkWriter, 0, "RpcSetTrap");
		}

		public void CallRpcShowGameStatistics(int playerId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcShowGameStatistics called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcShowGameStatistics);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			SendRPCInternal(networkWriter, 0, "RpcShowGameStatistics");
		}

		public void CallRpcStartEffect(int playerId, MultiplayerEntity entity, string effectId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcStartEffect called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcStartEffect);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			GeneratedNetworkCode._WriteMultiplayerEntity_None(networkWriter, entity);
			networkWriter.Write(effectId);
			SendRPCInternal(networkWriter, 0, "RpcStartEffect");
		}

		public void CallRpcTakeTrap(int playerId, Location location, int trapId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcTakeTrap called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcTakeTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)trapId);
			SendRPCInternal(networkWriter, 0, "RpcTakeTrap");
		}

		public void CallRpcUpdateUltimatumTime(uint recordId, int teamId, int time)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"RPC Function RpcUpdateUltimatumTime called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateUltimatumTime);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32(recordId);
			networkWriter.WritePackedUInt32((uint)teamId);
			networkWriter.WritePackedUInt32((uint)time);
			SendRPCInternal(networkWriter, 0, "RpcUpdateUltimatumTime");
		}

		protected static void InvokeCmdCmdOpenPortal(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOpenPortal called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOpenPortal((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		protected static void InvokeCmdCmdUpdateUltimatumTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdateUltimatumTime called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdateUltimatumTime(reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdUpdateAchievement(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdateAchievement called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdateAchievement((int)reader.ReadPackedUInt32(), (AchievmentType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdAddAchievement(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddAchievement called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddAchievement((int)reader.ReadPackedUInt32(), (AchievmentType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdOnPlayerEffectStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOnPlayerEffectStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOnPlayerEffectStart((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdOnPlayerEffectStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOnPlayerEffectStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOnPlayerEffectStop((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdLogItemAdded(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdLogItemAdded called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdLogItemAdded((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdOnCastleRobbed(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOnCastleRobbed called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOnCastleRobbed((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCastleRepair(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCastleRepair called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCastleRepair((int)reader.ReadPackedUInt32(), (Land)reader.ReadInt32());
		}

		protected static void InvokeCmdCmdSetCastleLevel(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetCastleLevel called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetCastleLevel((int)reader.ReadPackedUInt32(), (Land)reader.ReadInt32(), (CastlePartType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdAddSkillExperience(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddSkillExperience called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddSkillExperience((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt64(), (SkillType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdAddPlayerStat(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddPlayerStat called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddPlayerStat((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt64(), (ActorStatistic.StatId)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdKillLoserTeams(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdKillLoserTeams called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdKillLoserTeams();
		}

		protected static void InvokeCmdCmdShowGameStatistics(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdShowGameStatistics called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdShowGameStatistics((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCloseMessageDialog(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCloseMessageDialog called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCloseMessageDialog((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdActivatePortalFragment(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdActivatePortalFragment called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdActivatePortalFragment((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdGetTeamTask(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdGetTeamTask called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdGetTeamTask((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdGetRavenTask(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdGetRavenTask called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdGetRavenTask((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdStartEffect(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdStartEffect called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdStartEffect((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadMultiplayerEntity_None(reader), reader.ReadString());
		}

		protected static void InvokeCmdCmdActivateShield(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdActivateShield called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdActivateShield((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdHit(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdHit called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdHit((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadMultiplayerHit_None(reader), GeneratedNetworkCode._ReadMultiplayerEntity_None(reader));
		}

		protected static void InvokeCmdCmdGivePrize(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdGivePrize called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdGivePrize((int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSetRavenVisible(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetRavenVisible called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetRavenVisible((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdPlantBorn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlantBorn called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlantBorn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdPlantRespawn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlantRespawn called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlantRespawn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDungeonDigRock(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonDigRock called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonDigRock((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		protected static void InvokeCmdCmdDungeonPlaceLamp(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonPlaceLamp called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonPlaceLamp((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader), reader.ReadString());
		}

		protected static void InvokeCmdCmdDungeonChestOpen(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonChestOpen called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonChestOpen((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDungeonCreateFloorCrack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonCreateFloorCrack called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonCreateFloorCrack(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDungeonHitByRock(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonHitByRock called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonHitByRock((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		protected static void InvokeCmdCmdCreateTemporaryTroops(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreateTemporaryTroops called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreateTemporaryTroops((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdCreateTemporaryTroop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreateTemporaryTroop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreateTemporaryTroop((int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadString());
		}

		protected static void InvokeCmdCmdCreatureDie(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureDie called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureDie((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdInstantiateCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdInstantiateCreature called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdInstantiateCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdDroughtStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDroughtStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDroughtStart((Land)reader.ReadInt32());
		}

		protected static void InvokeCmdCmdDroughtStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDroughtStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDroughtStop((Land)reader.ReadInt32());
		}

		protected static void InvokeCmdCmdTroopKill(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdTroopKill called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdTroopKill((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdTeleportToAsgard(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdTeleportToAsgard called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdTeleportToAsgard((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdTroopBeBorn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdTroopBeBorn called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdTroopBeBorn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSetCreaturesLevel(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetCreaturesLevel called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetCreaturesLevel((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCreatureMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureMoveStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureMoveStop((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCreatureMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureMoveStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureMoveStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCreatureMoveStartOffline(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureMoveStartOffline called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureMoveStartOffline((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeCmdCmdCreatureAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureAnimationStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdCreatureHide(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatureHide called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatureHide((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdCastleHit(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCastleHit called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCastleHit((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdHideCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdHideCreature called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdHideCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDungeonDoorOpen(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonDoorOpen called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonDoorOpen((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdMakeDoor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdMakeDoor called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdMakeDoor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdJournalRecordCreate(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdJournalRecordCreate called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdJournalRecordCreate((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString(), (ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdJournalRecordDestroy(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdJournalRecordDestroy called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdJournalRecordDestroy((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdJournalRecordExpired(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdJournalRecordExpired called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdJournalRecordExpired((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdJournalRecordComplete(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdJournalRecordComplete called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdJournalRecordComplete((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdStoryTellerEvent(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdStoryTellerEvent called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdStoryTellerEvent((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdStartStoryline(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdStartStoryline called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdStartStoryline((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdContinueStoryline(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdContinueStoryline called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdContinueStoryline((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdMailBoxCreateLetter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdMailBoxCreateLetter called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdMailBoxCreateLetter((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdMailBoxDestroyLetter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdMailBoxDestroyLetter called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdMailBoxDestroyLetter((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdStoryTellerContinue(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdStoryTellerContinue called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdStoryTellerContinue((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdKillCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdKillCreature called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdKillCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSyncTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSyncTime called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSyncTime((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSceneLeave(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSceneLeave called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSceneLeave((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeCmdCmdSceneEnter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSceneEnter called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSceneEnter((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeCmdCmdPlayerMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerMoveStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeCmdCmdPlayerMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerMoveStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeCmdCmdPlayerAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerAnimationStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdPlayerFlip(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerFlip called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerFlip((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdOnWeaponChange(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOnWeaponChange called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOnWeaponChange((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdRangedWeaponShot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdRangedWeaponShot called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdRangedWeaponShot(reader.ReadString(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCastleWeaponShot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCastleWeaponShot called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCastleWeaponShot(reader.ReadString(), reader.ReadVector2(), reader.ReadVector2(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdPlayerSetPosition(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerSetPosition called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerSetPosition((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeCmdCmdPlayerSoulHide(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerSoulHide called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerSoulHide((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdPlayerSoulMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerSoulMoveStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerSoulMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeCmdCmdPlayerSoulMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerSoulMoveStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerSoulMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeCmdCmdBotAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotAnimationStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotMoveStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotOfflineMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotOfflineMoveStart called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotOfflineMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotMoveStop called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotSceneChange(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotSceneChange called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotSceneChange((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdPlayerSitdown(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPlayerSitdown called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPlayerSitdown((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSetPlayerSitting(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetPlayerSitting called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetPlayerSitting((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdSetPlayerTrank(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetPlayerTrank called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetPlayerTrank(reader.ReadString(), reader.ReadSingle(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdLeaveTrace(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdLeaveTrace called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdLeaveTrace((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdCloseChest(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCloseChest called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCloseChest((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdInventoryCellEvent(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdInventoryCellEvent called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdInventoryCellEvent((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdOnChangeFloor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdOnChangeFloor called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdOnChangeFloor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdUpdateSceneOwner(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdateSceneOwner called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdateSceneOwner((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdUpdatePlayerFloor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdatePlayerFloor called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdatePlayerFloor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotAddLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotAddLand called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotAddLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdBotRemoveLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdBotRemoveLand called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdBotRemoveLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdAddLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddLand called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdRemoveLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdRemoveLand called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdRemoveLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDeletePlayer(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDeletePlayer called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDeletePlayer(reader.ReadString(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdShowPlayerDisconnected(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdShowPlayerDisconnected called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdShowPlayerDisconnected((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdUpdatePlayerEffects(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdatePlayerEffects called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdatePlayerEffects((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayMultiplayerEffect_None(reader));
		}

		protected static void InvokeCmdCmdUpdatePlayerData(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdUpdatePlayerData called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdUpdatePlayerData((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdStartStun(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdStartStun called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdStartStun((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdAddBonus(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddBonus called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddBonus((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle());
		}

		protected static void InvokeCmdCmdAddPetBonus(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdAddPetBonus called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdAddPetBonus((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle());
		}

		protected static void InvokeCmdCmdCreatePack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdCreatePack called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdCreatePack((int)reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdPackAddRef(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPackAddRef called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPackAddRef((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdPackReleaseRef(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdPackReleaseRef called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdPackReleaseRef((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdDestroyPack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDestroyPack called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDestroyPack((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdChangePack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdChangePack called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdChangePack((int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdDungeonGetSigil(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDungeonGetSigil called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDungeonGetSigil((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeCmdCmdDropLoot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdDropLoot called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdDropLoot((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), reader.ReadVector2(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdSetTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdSetTrap called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdSetTrap((int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdTryTakeTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdTryTakeTrap called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdTryTakeTrap((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdTakeTrapFailed(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdTakeTrapFailed called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdTakeTrapFailed((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdRemoveTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdRemoveTrap called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdRemoveTrap((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdRemoveLoot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdRemoveLoot called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdRemoveLoot((Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdResourceTransactionDone(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdResourceTransactionDone called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdResourceTransactionDone();
		}

		protected static void InvokeCmdCmdRequestResourceTransaction(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError((object)"Command CmdRequestResourceTransaction called on client.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).CmdRequestResourceTransaction((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlantBorn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlantBorn called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlantBorn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlantRespawn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlantRespawn called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlantRespawn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDungeonDigRock(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonDigRock called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonDigRock((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		protected static void InvokeRpcRpcDungeonPlaceLamp(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonPlaceLamp called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonPlaceLamp((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader), reader.ReadString());
		}

		protected static void InvokeRpcRpcDungeonChestOpen(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonChestOpen called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonChestOpen((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDungeonCreateFloorCrack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonCreateFloorCrack called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonCreateFloorCrack(reader.ReadVector3(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDungeonHitByRock(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonHitByRock called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonHitByRock((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		protected static void InvokeRpcRpcUpdateFlora(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdateFlora called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdateFlora(reader.ReadSingle());
		}

		protected static void InvokeRpcRpcCreateTemporaryTroops(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreateTemporaryTroops called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreateTemporaryTroops((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcCreateTemporaryTroop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreateTemporaryTroop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreateTemporaryTroop((int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadString(), reader.ReadString());
		}

		protected static void InvokeRpcRpcCreatureDie(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureDie called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureDie((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcInstantiateCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcInstantiateCreature called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcInstantiateCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcDroughtStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDroughtStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDroughtStart((Land)reader.ReadInt32());
		}

		protected static void InvokeRpcRpcDroughtStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDroughtStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDroughtStop((Land)reader.ReadInt32());
		}

		protected static void InvokeRpcRpcTroopKill(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcTroopKill called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcTroopKill((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcTeleportToAsgard(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcTeleportToAsgard called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcTeleportToAsgard((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcTroopBeBorn(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcTroopBeBorn called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcTroopBeBorn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSetCreaturesLevel(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetCreaturesLevel called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetCreaturesLevel((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcCreatureMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureMoveStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureMoveStop((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcCreatureMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureMoveStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureMoveStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcCreatureMoveStartOffline(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureMoveStartOffline called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureMoveStartOffline((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeRpcRpcCreatureAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureAnimationStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcCreatureHide(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatureHide called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatureHide((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcEarthQuakeWarning(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcEarthQuakeWarning called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcEarthQuakeWarning();
		}

		protected static void InvokeRpcRpcEarthQuake(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcEarthQuake called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcEarthQuake();
		}

		protected static void InvokeRpcRpcCastleHit(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCastleHit called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCastleHit((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcHideCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcHideCreature called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcHideCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDungeonDoorOpen(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonDoorOpen called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonDoorOpen((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcMakeDoor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcMakeDoor called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcMakeDoor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcJournalRecordCreate(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcJournalRecordCreate called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcJournalRecordCreate((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString(), (ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcJournalRecordDestroy(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcJournalRecordDestroy called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcJournalRecordDestroy((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcJournalRecordExpired(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcJournalRecordExpired called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcJournalRecordExpired((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcJournalRecordComplete(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcJournalRecordComplete called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcJournalRecordComplete((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcStoryTellerEvent(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcStoryTellerEvent called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcStoryTellerEvent((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcContinueStoryline(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcContinueStoryline called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcContinueStoryline((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcMailBoxCreateLetter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcMailBoxCreateLetter called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcMailBoxCreateLetter((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcMailBoxDestroyLetter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcMailBoxDestroyLetter called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcMailBoxDestroyLetter((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcStoryTellerContinue(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcStoryTellerContinue called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcStoryTellerContinue((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcKillCreature(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcKillCreature called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcKillCreature((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSyncTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSyncTime called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSyncTime((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSceneLeave(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSceneLeave called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSceneLeave((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeRpcRpcSceneEnter(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSceneEnter called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSceneEnter((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeRpcRpcPlayerMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerMoveStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeRpcRpcPlayerMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerMoveStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeRpcRpcPlayerAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerAnimationStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcPlayerFlip(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerFlip called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerFlip((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcOnWeaponChange(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOnWeaponChange called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOnWeaponChange((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcRangedWeaponShot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcRangedWeaponShot called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcRangedWeaponShot(reader.ReadString(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcCastleWeaponShot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCastleWeaponShot called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCastleWeaponShot(reader.ReadString(), reader.ReadVector2(), reader.ReadVector2(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlayerSetPosition(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSetPosition called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSetPosition((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeRpcRpcPlayerSoulHide(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSoulHide called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSoulHide((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlayerSoulMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSoulMoveStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSoulMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
		}

		protected static void InvokeRpcRpcPlayerSoulMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSoulMoveStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSoulMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2());
		}

		protected static void InvokeRpcRpcBotAnimationStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotAnimationStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotAnimationStart((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotMoveStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotOfflineMoveStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotOfflineMoveStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotOfflineMoveStart((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotMoveStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotMoveStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotMoveStop((int)reader.ReadPackedUInt32(), reader.ReadVector2(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotSceneChange(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotSceneChange called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotSceneChange((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlayerSitdownAction(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSitdownAction called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSitdownAction((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPlayerSitdownFail(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPlayerSitdownFail called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPlayerSitdownFail((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSetPlayerSitting(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetPlayerSitting called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetPlayerSitting((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcSetPlayerTrank(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetPlayerTrank called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetPlayerTrank(reader.ReadString(), reader.ReadSingle(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcLeaveTrace(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcLeaveTrace called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcLeaveTrace((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDeletePlayer(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDeletePlayer called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDeletePlayer(reader.ReadString(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcCloseChest(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCloseChest called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCloseChest((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcInventoryCellEvent(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcInventoryCellEvent called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcInventoryCellEvent((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcOnChangeFloor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOnChangeFloor called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOnChangeFloor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcUpdateSceneOwner(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdateSceneOwner called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdateSceneOwner((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcUpdatePlayerFloor(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdatePlayerFloor called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdatePlayerFloor((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotAddLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotAddLand called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotAddLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcBotRemoveLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcBotRemoveLand called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcBotRemoveLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcAddLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcAddLand called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcAddLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcRemoveLand(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcRemoveLand called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcRemoveLand((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcShowPlayerDisconnected(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcShowPlayerDisconnected called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcShowPlayerDisconnected((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcUpdatePlayerEffects(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdatePlayerEffects called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdatePlayerEffects((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadArrayMultiplayerEffect_None(reader));
		}

		protected static void InvokeRpcRpcUpdatePlayerData(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdatePlayerData called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdatePlayerData((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcStartStun(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcStartStun called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcStartStun((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcCreatePack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCreatePack called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCreatePack((int)reader.ReadPackedUInt32(), reader.ReadString(), reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcPackAddRef(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPackAddRef called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPackAddRef((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcPackReleaseRef(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcPackReleaseRef called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcPackReleaseRef((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcDestroyPack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDestroyPack called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDestroyPack((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcChangePack(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcChangePack called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcChangePack((int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcDungeonGetSigil(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDungeonGetSigil called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDungeonGetSigil((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		protected static void InvokeRpcRpcDropLoot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcDropLoot called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcDropLoot((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), reader.ReadVector2(), (int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSetTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetTrap called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetTrap((int)reader.ReadPackedUInt32(), reader.ReadVector2(), (int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcTakeTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcTakeTrap called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcTakeTrap((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcRemoveTrap(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcRemoveTrap called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcRemoveTrap((int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcRemoveLoot(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcRemoveLoot called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcRemoveLoot((Location)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcResourceTransaction(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcResourceTransaction called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcResourceTransaction((int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}
	}
}

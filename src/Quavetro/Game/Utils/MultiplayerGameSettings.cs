/*
 * Holds multiplayer lobby settings (player slots, bot data, a mode per world and a ban list) and
 * turns them into one pipe-separated line and back. GetSettings writes the AI count, the occupied
 * player count, each occupied player, one bot entry per AI slot, four world modes, the ban count
 * and the banned ids. SetSettings reads the fields back in that same order. Save and Load carry
 * that line after the base class data, while the block reader and writer carry only the version
 * number. Slot totals split numPlayersMax evenly across the four worlds, and each world's mode
 * decides whether its share goes to players or to AI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Engine.Storage;
using Steamworks;
using UnityEngine;

namespace Quavetro.Game.Utils
{
	public class MultiplayerGameSettings : SessionData
	{
		public const string FileName = "MultiplayerGameSettings.txt";
		public const uint FileVersion = 1;
		public const int maxPlayerCount = 16;
		public const int worldCount = 4;
		/// <summary>
		/// Divided by 4 to get the slots per world, so 16 gives 4 slots per world and
		/// SingleplayerInit's 4 gives 1.
		/// </summary>
		public int numPlayersMax = 16;
		public int numPlayers;
		public int maxPlayersOnWorld = 4;
		private ActorClass playerClass;
		public MultiplayerWorldMode[] worldMode = new MultiplayerWorldMode[4];
		public const int maxBannedPlayers = 16;
		public List<CSteamID> bannedPlayers = new List<CSteamID>();
		/// <summary>
		/// Fixed at 16 entries that are created up front, so a slot is never null and emptiness is
		/// tested with IsEmpty.
		/// </summary>
		public readonly MultiplayerPlayerData[] players = new MultiplayerPlayerData[16];
		public readonly MultiplayerBotData[] bots = new MultiplayerBotData[16];

		public MultiplayerGameSettings()
		{
			for (int index = 0; index < 4; ++index)
				this.worldMode[index] = MultiplayerWorldMode.Players;
			for (int index = 0; index < 16; ++index)
			{
				this.players[index] = new MultiplayerPlayerData();
				this.bots[index] = new MultiplayerBotData();
			}
		}

		public ActorClass PlayerClass
		{
			get
			{
				return this.playerClass;
			}
			set
			{
				this.playerClass = value;
			}
		}

		public int AICount
		{
			get
			{
				// For example, numPlayersMax 16 with two worlds in Ai mode gives 4 + 4 = 8.
				int slotsPerWorld = this.numPlayersMax / 4;
				int aiCount = 0;
				for (int index = 0; index < 4; ++index)
				{
					if (this.worldMode[index] == MultiplayerWorldMode.Ai)
						aiCount += slotsPerWorld;
				}
				return aiCount;
			}
		}

		public override uint GetFileVersion()
		{
			return 1u;
		}

		public override string GetFileName()
		{
			return "MultiplayerGameSettings.txt";
		}

		public override void Dispose()
		{
		}

		public override void Expose()
		{
			base.Expose();
		}

		public override void ReadData(BlockReader reader)
		{
			// Reads only the version uint, mirroring WriteData, so the settings themselves travel
			// only through Save and Load.
			reader.ReadUInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			writer.Write<uint>(this.GetFileVersion());
		}

		public override void Save(StreamWriter writer)
		{
			base.Save(writer);
			writer.WriteLine(this.GetSettings());
		}

		public override void Load(StreamReader reader)
		{
			base.Load(reader);
			string s = reader.ReadLine();
			// A missing or empty line leaves every current setting untouched.
			if (string.IsNullOrEmpty(s))
				return;
			this.SetSettings(s);
		}

		public void UpdateNumPlayers()
		{
			this.numPlayers = 0;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
					++this.numPlayers;
			}
		}

		public string GetSettings()
		{
			string aiCountText = string.Empty + (object)this.AICount;
			int playerCount = 0;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
					++playerCount;
			}
			string settings = aiCountText + "|" + (object)playerCount;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
					settings = settings + "|" + this.players[index].GetSettings();
			}
			// Writes exactly AICount bot entries, so the bot section's length matches the leading
			// count that SetSettings reads.
			for (int index = 0; index < this.AICount; ++index)
				settings = settings + "|" + this.bots[index].GetData();
			for (int index = 0; index < 4; ++index)
				settings = settings + "|" + ((int)this.worldMode[index]).ToString();
			string fullSettings = settings + "|" + this.bannedPlayers.Count;
			foreach (CSteamID bannedPlayer in this.bannedPlayers)
				fullSettings = fullSettings + "|" + bannedPlayer.ToString();
			return fullSettings;
		}

		public void SetSettings(string s)
		{
			// Runs before any parsing, so a string too short to parse still leaves every player
			// marked offline.
			for (int index = 0; index < 16; ++index)
				this.players[index].isOnline = false;
			// Example with no AI and one player: "0|1|id|totem|class|m0|m1|m2|m3|0" has 10 fields.
			// The player uses fields 2–4 and the bots use none. Since 5 <= 6, the modes are read
			// from fields 5–8. Then 9 >= 9 returns with an empty ban list.
			string[] fields = s.Split('|');
			if (fields.Length <= 1)
				return;
			int aiCountIndex = 0;
			int aiCount = int.Parse(fields[aiCountIndex]);
			int playerCountIndex = aiCountIndex + 1;
			// The count is clamped to 0–16 whatever the string says.
			int playerCount = Math.Max(0, Math.Min(int.Parse(fields[playerCountIndex]), 16));
			int fieldIndex = playerCountIndex + 1;
			for (int playerNumber = 0; playerNumber < playerCount; ++playerNumber)
			{
				// Each player needs three fields; if the third is missing, parsing stops and
				// playerCount becomes the number of players already read.
				if (fieldIndex + 2 >= fields.Length)
				{
					playerCount = playerNumber;
					break;
				}
				CSteamID id = (CSteamID)ulong.Parse(fields[fieldIndex]);
				int totemId = int.Parse(fields[fieldIndex + 1]);
				ActorClass actorClass = (ActorClass)System.Enum.Parse(typeof(ActorClass), fields[fieldIndex + 2]);
				fieldIndex += 3;
				// A known ID is updated in place; otherwise the first empty slot is filled, and if
				// no slot is empty the entry is not stored.
				bool isNewPlayer = true;
				for (int slotIndex = 0; slotIndex < 16; ++slotIndex)
				{
					if (this.players[slotIndex].ID == id)
					{
						this.players[slotIndex].totemID = totemId;
						this.players[slotIndex].actorClass = actorClass;
						isNewPlayer = false;
						break;
					}
				}
				if (isNewPlayer)
				{
					for (int slotIndex = 0; slotIndex < 16; ++slotIndex)
					{
						if (this.players[slotIndex].IsEmpty())
						{
							this.players[slotIndex].ID = id;
							this.players[slotIndex].totemID = totemId;
							this.players[slotIndex].actorClass = actorClass;
							break;
						}
					}
				}
			}
			// Also stops at the 16 bot entries or at the end of the fields, whichever comes first.
			for (int botIndex = 0; botIndex < aiCount && botIndex < this.bots.Length && fieldIndex < fields.Length; ++botIndex)
			{
				this.bots[botIndex].mindIndex = int.Parse(fields[fieldIndex]);
				++fieldIndex;
			}
			// Needs all four mode fields to be present; otherwise every world resets to Players
			// and fieldIndex does not advance.
			if (fieldIndex <= fields.Length - 4)
			{
				for (int worldIndex = 0; worldIndex < 4; ++worldIndex)
				{
					this.worldMode[worldIndex] = (MultiplayerWorldMode)int.Parse(fields[fieldIndex]);
					++fieldIndex;
				}
			}
			else
			{
				for (int worldIndex = 0; worldIndex < 4; ++worldIndex)
					this.worldMode[worldIndex] = MultiplayerWorldMode.Players;
			}
			this.numPlayers = playerCount;
			this.bannedPlayers.Clear();
			// Requires the count plus at least one id, so a ban count of 0 returns here with the
			// list already cleared.
			if (fieldIndex >= fields.Length - 1)
				return;
			int bannedCount = int.Parse(fields[fieldIndex]);
			int bannedIndex = fieldIndex + 1;
			for (int bannedNumber = 0; bannedNumber < bannedCount && bannedIndex < fields.Length; ++bannedNumber)
			{
				this.bannedPlayers.Add(new CSteamID(ulong.Parse(fields[bannedIndex])));
				++bannedIndex;
			}
		}

		/// <summary>
		/// Builds the count followed by "|id" for each occupied slot, e.g. "2|idA|idB".
		/// </summary>
		public string GetPlayerList()
		{
			int playerCount = 0;
			string idList = string.Empty;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
				{
					++playerCount;
					idList = idList + "|" + this.players[index].ID.ToString();
				}
			}
			return playerCount.ToString() + idList;
		}

		/// <summary>
		/// Counterpart to AICount: it sums the slots of the worlds in Players mode.
		/// </summary>
		public int NumPlayerSlots()
		{
			int slotCount = 0;
			int slotsPerWorld = this.numPlayersMax / 4;
			for (int index = 0; index < 4; ++index)
			{
				if (this.worldMode[index] == MultiplayerWorldMode.Players)
					slotCount += slotsPerWorld;
			}
			return slotCount;
		}

		public bool IsTotemEnabled(int totemId)
		{
			// The totem id doubles as the index into worldMode.
			return this.worldMode[totemId] == MultiplayerWorldMode.Players;
		}

		/// <summary>
		/// Returns the player's position among the occupied slots that share its totem, in slot
		/// order. For example, slot 0 (totem 1), slot 2 (totem 0) and slot 5 (the target, totem 1)
		/// give 1. It returns -1 when the player is not found, and only the first numPlayersMax
		/// slots are scanned.
		/// </summary>
		public int GetPlayerIndex(CSteamID playerId)
		{
			int totemId = -1;
			for (int index = 0; index < this.numPlayersMax; ++index)
			{
				if (!this.players[index].IsEmpty() && this.players[index].ID == playerId)
				{
					totemId = this.players[index].totemID;
					break;
				}
			}
			if (totemId == -1)
				return -1;
			int indexInTotem = 0;
			for (int index = 0; index < this.numPlayersMax; ++index)
			{
				if (!this.players[index].IsEmpty() && this.players[index].totemID == totemId)
				{
					if (this.players[index].ID == playerId)
						return indexInTotem;
					++indexInTotem;
				}
			}
			return -1;
		}

		public void SingleplayerInit()
		{
            maxPlayersOnWorld = 1;
            numPlayersMax = 4;
			// Slot 0 becomes the local user, looked up through Kernel.Multiplayers.
			this.players[0].ID = Kernel.Multiplayers.GetSteamID();
			this.players[0].name = Kernel.Multiplayers.GetValidPersonalName(this.players[0].ID);
			this.players[0].totemID = -1;
		}

		public bool IsBanned(CSteamID id)
		{
			return this.bannedPlayers.IndexOf(id) != -1;
		}

		public void Ban(CSteamID id)
		{
			// Duplicates are ignored, so each id appears at most once.
			if (this.IsBanned(id))
				return;
			this.bannedPlayers.Add(id);
			// PopFirst is called only once the list has grown past 16 entries.
			if (this.bannedPlayers.Count <= 16)
				return;
			this.bannedPlayers.PopFirst<CSteamID>();
		}
	}
}

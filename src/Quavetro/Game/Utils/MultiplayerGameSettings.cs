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
		public int numPlayersMax = 16;
		public int numPlayers;
		public int maxPlayersOnWorld = 4;
		private ActorClass playerClass;
		public MultiplayerWorldMode[] worldMode = new MultiplayerWorldMode[4];
		public const int maxBannedPlayers = 16;
		public List<CSteamID> bannedPlayers = new List<CSteamID>();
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
				int num1 = this.numPlayersMax / 4;
				int num2 = 0;
				for (int index = 0; index < 4; ++index)
				{
					if (this.worldMode[index] == MultiplayerWorldMode.Ai)
						num2 += num1;
				}
				return num2;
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
			string str1 = string.Empty + (object)this.AICount;
			int num1 = 0;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
					++num1;
			}
			string str2 = str1 + "|" + (object)num1;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
					str2 = str2 + "|" + this.players[index].GetSettings();
			}
			for (int index = 0; index < this.AICount; ++index)
				str2 = str2 + "|" + this.bots[index].GetData();
			for (int index = 0; index < 4; ++index)
				str2 = str2 + "|" + ((int)this.worldMode[index]).ToString();
			string str3 = str2 + "|" + this.bannedPlayers.Count;
			foreach (CSteamID bannedPlayer in this.bannedPlayers)
				str3 = str3 + "|" + bannedPlayer.ToString();
			return str3;
		}

		public void SetSettings(string s)
		{
			for (int index = 0; index < 16; ++index)
				this.players[index].isOnline = false;
			string[] strArray = s.Split('|');
			if (strArray.Length <= 1)
				return;
			int index1 = 0;
			int num1 = int.Parse(strArray[index1]);
			int index2 = index1 + 1;
			int num2 = Math.Max(0, Math.Min(int.Parse(strArray[index2]), 16));
			int index3 = index2 + 1;
			for (int index4 = 0; index4 < num2; ++index4)
			{
				if (index3 + 2 >= strArray.Length)
				{
					num2 = index4;
					break;
				}
				CSteamID id = (CSteamID)ulong.Parse(strArray[index3]);
				int num3 = int.Parse(strArray[index3 + 1]);
				ActorClass actorClass = (ActorClass)System.Enum.Parse(typeof(ActorClass), strArray[index3 + 2]);
				index3 += 3;
				bool flag = true;
				for (int index5 = 0; index5 < 16; ++index5)
				{
					if (this.players[index5].ID == id)
					{
						this.players[index5].totemID = num3;
						this.players[index5].actorClass = actorClass;
						flag = false;
						break;
					}
				}
				if (flag)
				{
					for (int index5 = 0; index5 < 16; ++index5)
					{
						if (this.players[index5].IsEmpty())
						{
							this.players[index5].ID = id;
							this.players[index5].totemID = num3;
							this.players[index5].actorClass = actorClass;
							break;
						}
					}
				}
			}
			for (int index4 = 0; index4 < num1 && index4 < this.bots.Length && index3 < strArray.Length; ++index4)
			{
				this.bots[index4].mindIndex = int.Parse(strArray[index3]);
				++index3;
			}
			if (index3 <= strArray.Length - 4)
			{
				for (int index4 = 0; index4 < 4; ++index4)
				{
					this.worldMode[index4] = (MultiplayerWorldMode)int.Parse(strArray[index3]);
					++index3;
				}
			}
			else
			{
				for (int index4 = 0; index4 < 4; ++index4)
					this.worldMode[index4] = MultiplayerWorldMode.Players;
			}
			this.numPlayers = num2;
			this.bannedPlayers.Clear();
			if (index3 >= strArray.Length - 1)
				return;
			int num4 = int.Parse(strArray[index3]);
			int index6 = index3 + 1;
			for (int index4 = 0; index4 < num4 && index6 < strArray.Length; ++index4)
			{
				this.bannedPlayers.Add(new CSteamID(ulong.Parse(strArray[index6])));
				++index6;
			}
		}

		public string GetPlayerList()
		{
			int num = 0;
			string str = string.Empty;
			for (int index = 0; index < 16; ++index)
			{
				if (!this.players[index].IsEmpty())
				{
					++num;
					str = str + "|" + this.players[index].ID.ToString();
				}
			}
			return num.ToString() + str;
		}

		public int NumPlayerSlots()
		{
			int num1 = 0;
			int num2 = this.numPlayersMax / 4;
			for (int index = 0; index < 4; ++index)
			{
				if (this.worldMode[index] == MultiplayerWorldMode.Players)
					num1 += num2;
			}
			return num1;
		}

		public bool IsTotemEnabled(int totemId)
		{
			return this.worldMode[totemId] == MultiplayerWorldMode.Players;
		}

		public int GetPlayerIndex(CSteamID playerId)
		{
			int num1 = -1;
			for (int index = 0; index < this.numPlayersMax; ++index)
			{
				if (!this.players[index].IsEmpty() && this.players[index].ID == playerId)
				{
					num1 = this.players[index].totemID;
					break;
				}
			}
			if (num1 == -1)
				return -1;
			int num2 = 0;
			for (int index = 0; index < this.numPlayersMax; ++index)
			{
				if (!this.players[index].IsEmpty() && this.players[index].totemID == num1)
				{
					if (this.players[index].ID == playerId)
						return num2;
					++num2;
				}
			}
			return -1;
		}

		public void SingleplayerInit()
		{
            maxPlayersOnWorld = 1;
            numPlayersMax = 4;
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
			if (this.IsBanned(id))
				return;
			this.bannedPlayers.Add(id);
			if (this.bannedPlayers.Count <= 16)
				return;
			this.bannedPlayers.PopFirst<CSteamID>();
		}
	}
}

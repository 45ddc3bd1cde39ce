/*
 * Holds what is known about one Steam lobby and converts part of it to and from a '|'-separated
 * string: the friends-only flag, maximum players, owner ID, four world modes and password. Its
 * capacity methods share numPlayersMax equally among the four worlds and decide whether a given
 * Steam user may join.
 */
using System;

using Steamworks;

using UnityEngine;


using Quavetro.Game.Utils;
using System.Security.Cryptography;


namespace Quavetro.Game.Utils 
{
    public class LobbyData
    {
        public string name = string.Empty;
        public bool isFriendsOnly = false;
        public bool isSavedSession;
        public string password = string.Empty;
        public int numPlayersMax = 16;
        public int numPlayers = 0;
        public MultiplayerWorldMode[] worldMode = new MultiplayerWorldMode[4];
        public int ping = 0;
        public string gameVersion = string.Empty;
        public CSteamID ID;
        public CSteamID ownerID;
        public string roomID = string.Empty;
        public string viewID = string.Empty;
        public string hostIP = string.Empty;
        public int hostPort = 0;
        public string hostExternalIP = string.Empty;
        public CSteamID[] players;
        public bool isOwnerFriend = false;
        public bool isBanned = false;

        /// <summary>
        /// All four worlds start in Players mode, the same default that SetData falls back to.
        /// </summary>
        public LobbyData()
        {
            for (int i = 0; i < 4; ++i)
            {
                worldMode[i] = MultiplayerWorldMode.Players;
            }
        }

        /// <summary>
        /// True only once both the host IP and the host external IP are non-empty.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return !string.IsNullOrEmpty(hostIP) && !string.IsNullOrEmpty(hostExternalIP);
            }
        }

        /// <summary>
        /// Produces eight tokens: 1 or 0 for friends-only, the maximum player count, the owner ID
        /// as a number, the four modes as integers, and finally the password.
        /// </summary>
        public string GetData()
        {
            string s = string.Empty;
            s += isFriendsOnly ? "1" : "0";
            s += '|';
            s += numPlayersMax.ToString();
            s += '|';
            s += ownerID.ToString();
            for (int i = 0; i < 4; ++i)
            {
                s += '|';
                s += ((int)worldMode[i]).ToString();
            }
            s += '|';
            s += password;
            
            return s;
        }

        /// <summary>
        /// Needs at least three tokens. With seven or more it reads the four modes, and an eighth
        /// token becomes the password. With fewer than seven, for example "0|8|123", it resets the
        /// modes to Players, clears the password and also puts numPlayersMax back to 16. The name
        /// is rebuilt from the owner's name on every call.
        /// </summary>
        public void SetData(string s)
        {
            Debug.Log("LobbyData.SetData() " + s);
            string[] tokens = s.Split('|');
            int i = 0;

            isFriendsOnly = int.Parse(tokens[i++]) != 0 ? true : false;
            numPlayersMax = int.Parse(tokens[i++]);
            ownerID = new CSteamID(ulong.Parse(tokens[i++]));
            if (i <= (tokens.Length - 4))
            {
                for (int j = 0; j < 4; ++j)
                {
                    worldMode[j] = (MultiplayerWorldMode)int.Parse(tokens[i++]);
                }
                if (i <= (tokens.Length - 1))
                {
                    password = tokens[i++];
                }
            }
            else
            {
                for (int j = 0; j < 4; ++j)
                {
                    worldMode[j] = MultiplayerWorldMode.Players;
                }
                password = string.Empty;
                numPlayersMax = 16;
            }

            this.name = Kernel.Multiplayers.GetValidPersonalName(ownerID) + " World";
        }

        public bool isJoined(CSteamID id)
        {
            if (players == null)
                return false;
            return Array.IndexOf(players, id) < 0 ? false : true;
        }

        /// <summary>
        /// Each world in Players mode gets numPlayersMax / 4 slots by integer division: 16 with
        /// three Players worlds gives 12, and a maximum of 10 gives 2 per world with the remainder
        /// dropped.
        /// </summary>
        public int NumPlayerSlots()
        {
            int num = 0;
            int slot = numPlayersMax / 4;
            for (int i = 0; i < 4; ++i)
            {
                if (worldMode[i] == MultiplayerWorldMode.Players)
                {
                    num += slot;
                }
            }
            return num;
        }

        /// <summary>
        /// A full numPlayers count refuses even users already listed. Otherwise a listed user is
        /// accepted, and a new user only while the players array is shorter than numPlayersMax.
        /// </summary>
        public bool CanPlayerJoin(CSteamID playerId)
        {
            int maxSlot = numPlayersMax;

            if (numPlayers >= maxSlot)
            {
                return false;
            }

            if (isJoined(playerId))
            {
                return true;
            }

            if (players != null && players.Length >= maxSlot)
            {
                return false;
            }

            return true;
        }
    }
}

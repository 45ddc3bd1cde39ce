/*
 * Tracks one multiplayer participant's slot: Steam ID, network and totem assignments, class, floor
 * ownership and connection flags. The player property resolves the slot by list position,
 * FindPlayer by Steam ID, and GetSettings serializes it.
 */
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;

namespace Quavetro.Game.Utils
{
	public class MultiplayerPlayerData
	{
		public bool isSitting;
		public bool isSceneOwner;
		public bool isChangingScene;
		public Steamworks.CSteamID ID = Steamworks.CSteamID.Nil;
		public int networkID = -1;
		public int totemID = -1;
		public ActorClass actorClass = ActorClass.Undefined;
		public int index = -1;
		public int dungeonFloor = -1;
		public int openChest = -1;
		public int ownedFloorStart = -1;
		public int ownedFloorEnd = -1;
		public bool isOnline = true;
		public string name = "Player";
		public bool isDisconnected = true;

		public Player player
		{
			get
			{
				// An index of -1, the default, maps to the local player rather than an entry in
				// Players.
				if (this.index == -1)
					return Kernel.GameSession.Actors.Player;
				if (this.index < 0 || this.index >= Kernel.GameSession.Actors.Players.Count)
				{
					UnityEngine.Debug.Log((object)("Player index out of range " + this.index.ToString() + " (" + Kernel.GameSession.Actors.Players.Count.ToString() + ")"));
					return (Player)null;
				}
				return Kernel.GameSession.Actors.Players[this.index];
			}
		}

		public Player FindPlayer()
		{
			// The local player is held separately from the Players list scanned next, so it is
			// checked first.
			if (Kernel.GameSession.Actors.Player != null && Kernel.GameSession.Actors.Player.SteamID == this.ID)
				return Kernel.GameSession.Actors.Player;
			foreach (Player player in Kernel.GameSession.Actors.Players)
			{
				if (player.SteamID == this.ID)
					return player;
			}
			return (Player)null;
		}

		/// <summary>
		/// Name, index, dungeonFloor and the sitting and scene-change flags keep their values;
		/// isOnline and isDisconnected both end false, and IsEmpty then returns true.
		/// </summary>
		public void Clear()
		{
			this.ID = Steamworks.CSteamID.Nil;
			this.networkID = -1;
			this.totemID = -1;
			this.isOnline = false;
			this.actorClass = ActorClass.Undefined;
			this.openChest = -1;
			this.isSceneOwner = false;
			this.ownedFloorStart = -1;
			this.ownedFloorEnd = -1;
			this.isDisconnected = false;
		}

		public bool IsEmpty()
		{
			return this.ID == Steamworks.CSteamID.Nil;
		}

		public bool IsTotemAssigned()
		{
			return this.totemID != -1;
		}

		public string GetSettings()
		{
			// Produces ID|totem|class; for example, totemID -1 with no class ends in
			// |-1|Undefined.
			return string.Empty + (object)(ulong)this.ID + "|" + (object)this.totemID + "|" + this.actorClass.ToString();
		}
	}
}

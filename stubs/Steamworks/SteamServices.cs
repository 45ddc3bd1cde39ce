// Stand-in for Steamworks.NET's SteamUser, SteamFriends, SteamUtils, SteamUserStats, SteamRemoteStorage and SteamController
// (Steam platform): the signed-in local user, stats in memory, cloud files in persistentDataPath/steam_cloud, no controllers.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamUser
	{
		private static uint sLastTicket;

		public static CSteamID GetSteamID()
		{
			return SteamStandIn.CurrentUser;
		}

		public static bool BLoggedOn()
		{
			return true;
		}

		// The ticket holds the user's id and the ticket number; nothing here checks tickets.
		public static HAuthTicket GetAuthSessionTicket(byte[] theTicket, int theMaxTicket, out uint theTicketSize)
		{
			HAuthTicket ticket = new HAuthTicket(++sLastTicket);
			byte[] data = new byte[12];
			BitConverter.GetBytes(SteamStandIn.CurrentUser.m_SteamID).CopyTo(data, 0);
			BitConverter.GetBytes(ticket.m_HAuthTicket).CopyTo(data, 8);
			int size = theTicket == null ? 0 : Math.Min(data.Length, Math.Min(theMaxTicket, theTicket.Length));
			if (size > 0)
			{
				Array.Copy(data, theTicket, size);
			}
			theTicketSize = (uint)size;
			return ticket;
		}

		public static void CancelAuthTicket(HAuthTicket theAuthTicket)
		{
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamStandIn.Current.Name;
		}

		public static string GetFriendPersonaName(CSteamID theSteamIDFriend)
		{
			SteamLocalUser user = SteamStandIn.Find(theSteamIDFriend);
			return user != null ? user.Name : SteamShared.NameOf(theSteamIDFriend) ?? "[unknown]";
		}

		// The other local users, and the users of the other runs that share Steam, count as friends.
		public static EFriendRelationship GetFriendRelationship(CSteamID theSteamIDFriend)
		{
			bool other = theSteamIDFriend != SteamStandIn.CurrentUser && (SteamStandIn.Find(theSteamIDFriend) != null || SteamShared.NameOf(theSteamIDFriend) != null);
			return other ? EFriendRelationship.k_EFriendRelationshipFriend : EFriendRelationship.k_EFriendRelationshipNone;
		}

		public static void ActivateGameOverlayInviteDialog(CSteamID theSteamIDLobby)
		{
		}
	}

	public static class SteamUtils
	{
		public static string GetSteamUILanguage()
		{
			return "english";
		}

		// 480 is Valve's public test app.
		public static AppId_t GetAppID()
		{
			return new AppId_t(480);
		}
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			SteamStandIn.Current.StatsReceived = true;
			return true;
		}

		public static bool GetStat(string theName, out int theData)
		{
			SteamLocalUser user = SteamStandIn.Current;
			theData = 0;
			if (!user.StatsReceived || theName == null)
			{
				return false;
			}
			user.Stats.TryGetValue(theName, out theData);
			return true;
		}

		public static bool SetStat(string theName, int theData)
		{
			SteamLocalUser user = SteamStandIn.Current;
			if (!user.StatsReceived || theName == null)
			{
				return false;
			}
			user.Stats[theName] = theData;
			return true;
		}

		public static bool GetAchievement(string theName, out bool theAchieved)
		{
			SteamLocalUser user = SteamStandIn.Current;
			theAchieved = user.StatsReceived && theName != null && user.Achievements.Contains(theName);
			return user.StatsReceived && theName != null;
		}

		public static bool SetAchievement(string theName)
		{
			SteamLocalUser user = SteamStandIn.Current;
			if (!user.StatsReceived || theName == null)
			{
				return false;
			}
			user.Achievements.Add(theName);
			return true;
		}

		public static bool ClearAchievement(string theName)
		{
			SteamLocalUser user = SteamStandIn.Current;
			if (!user.StatsReceived || theName == null)
			{
				return false;
			}
			user.Achievements.Remove(theName);
			return true;
		}

		public static bool ResetAllStats(bool theAchievementsToo)
		{
			SteamLocalUser user = SteamStandIn.Current;
			user.Stats.Clear();
			if (theAchievementsToo)
			{
				user.Achievements.Clear();
			}
			return true;
		}

		// Stats live in memory only, so storing has nothing more to do.
		public static bool StoreStats()
		{
			return SteamStandIn.Current.StatsReceived;
		}
	}

	public static class SteamRemoteStorage
	{
		private static string PathOf(string theFile)
		{
			return Path.Combine(Application.persistentDataPath + "/steam_cloud", theFile);
		}

		public static bool FileWrite(string theFile, byte[] theData, int theDataSize)
		{
			if (string.IsNullOrEmpty(theFile) || theData == null || theDataSize < 0 || theDataSize > theData.Length)
			{
				return false;
			}
			string path = PathOf(theFile);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				stream.Write(theData, 0, theDataSize);
			}
			return true;
		}

		public static bool FileExists(string theFile)
		{
			return !string.IsNullOrEmpty(theFile) && File.Exists(PathOf(theFile));
		}

		public static int GetFileSize(string theFile)
		{
			return FileExists(theFile) ? (int)new FileInfo(PathOf(theFile)).Length : 0;
		}

		public static int FileRead(string theFile, byte[] theData, int theDataToRead)
		{
			if (!FileExists(theFile) || theData == null)
			{
				return 0;
			}
			using (FileStream stream = new FileStream(PathOf(theFile), FileMode.Open, FileAccess.Read))
			{
				int wanted = Math.Min(theDataToRead, theData.Length);
				int total = 0;
				int read;
				while (total < wanted && (read = stream.Read(theData, total, wanted - total)) > 0)
				{
					total += read;
				}
				return total;
			}
		}

		public static bool FileDelete(string theFile)
		{
			if (!FileExists(theFile))
			{
				return false;
			}
			File.Delete(PathOf(theFile));
			return true;
		}
	}

	// No Steam controller is ever connected; handles are numbered by name.
	public static class SteamController
	{
		private static readonly List<string> sActions = new List<string>();
		private static readonly List<string> sActionSets = new List<string>();

		public static bool Init()
		{
			return true;
		}

		public static bool Shutdown()
		{
			return true;
		}

		public static ControllerDigitalActionHandle_t GetDigitalActionHandle(string theActionName)
		{
			return new ControllerDigitalActionHandle_t(Number(sActions, theActionName));
		}

		public static ControllerActionSetHandle_t GetActionSetHandle(string theActionSetName)
		{
			return new ControllerActionSetHandle_t(Number(sActionSets, theActionSetName));
		}

		public static int GetConnectedControllers(ControllerHandle_t[] theHandlesOut)
		{
			return 0;
		}

		public static void ActivateActionSet(ControllerHandle_t theController, ControllerActionSetHandle_t theActionSet)
		{
		}

		public static ControllerDigitalActionData_t GetDigitalActionData(ControllerHandle_t theController, ControllerDigitalActionHandle_t theAction)
		{
			return new ControllerDigitalActionData_t();
		}

		private static ulong Number(List<string> theNames, string theName)
		{
			int index = theNames.IndexOf(theName);
			if (index < 0)
			{
				theNames.Add(theName);
				index = theNames.Count - 1;
			}
			return (ulong)index + 1;
		}
	}
}

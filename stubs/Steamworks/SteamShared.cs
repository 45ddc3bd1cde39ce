// The Steam stand-in's own part (not in Steamworks.NET): Steam between player runs on this machine. A run signed in as a
// named user (QUAVETRO_STEAM_USER; its id comes from the name) meets the other named runs through a shared folder,
// quavetro-steam under the system temp dir: users/<id> holds a signed-in user's process and name, lobbies/<id> a lobby,
// inbox/<id> the P2P packets and callbacks sent to a user, lobby/0 the last lobby number; a run holds the file "lock" while
// it reads or writes them. Without the setting a run, and the tests' users, stay inside their process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Steamworks
{
	internal static class SteamShared
	{
		public static readonly string User = Environment.GetEnvironmentVariable("QUAVETRO_STEAM_USER");
		private static readonly string sRoot = Path.Combine(Path.GetTempPath(), "quavetro-steam");
		private static FileStream sLock;
		private static int sDepth;
		private static CSteamID sSignedIn = CSteamID.Nil;
		private static bool sExitHooked;

		public static bool On
		{
			get { return !string.IsNullOrEmpty(User); }
		}

		// A Steam account id from the name (FNV-1a), the same in every run, far above the numbers of the tests' users.
		public static ulong AccountOf(string theName)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(theName))
			{
				hash = (hash ^ b) * 16777619;
			}
			return hash | 0x40000000u;
		}

		private sealed class Held : IDisposable
		{
			public void Dispose()
			{
				if (--sDepth == 0)
				{
					sLock.Dispose();
					sLock = null;
				}
			}
		}

		// Holds the shared folder for this run until disposed (null when not shared, which `using` allows).
		public static IDisposable Lock()
		{
			if (!On)
			{
				return null;
			}
			if (sDepth++ == 0)
			{
				Directory.CreateDirectory(sRoot);
				while (sLock == null)
				{
					try
					{
						sLock = new FileStream(Path.Combine(sRoot, "lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
					}
					catch (IOException)
					{
						Thread.Sleep(1);
					}
				}
			}
			return new Held();
		}

		private static string PathOf(string theKind, ulong theId)
		{
			return Path.Combine(sRoot, theKind, theId.ToString());
		}

		public static byte[] Read(string theKind, ulong theId)
		{
			string path = PathOf(theKind, theId);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public static void Write(string theKind, ulong theId, byte[] theData)
		{
			string path = PathOf(theKind, theId);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, theData);
		}

		public static void Delete(string theKind, ulong theId)
		{
			string path = PathOf(theKind, theId);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		public static List<ulong> List(string theKind)
		{
			List<ulong> ids = new List<ulong>();
			string folder = Path.Combine(sRoot, theKind);
			if (Directory.Exists(folder))
			{
				foreach (string path in Directory.GetFiles(folder))
				{
					ulong id;
					if (ulong.TryParse(Path.GetFileName(path), out id))
					{
						ids.Add(id);
					}
				}
			}
			return ids;
		}

		// The next lobby number of all runs.
		public static ulong NextLobby()
		{
			using (Lock())
			{
				byte[] last = Read("lobby", 0);
				ulong next = (last != null && last.Length == 8 ? BitConverter.ToUInt64(last, 0) : 0) + 1;
				Write("lobby", 0, BitConverter.GetBytes(next));
				return next;
			}
		}

		// The user of this run is signed in for the other runs (until SignOut or the process ends).
		public static void SignIn(CSteamID theUser, string theName)
		{
			using (Lock())
			{
				Write("users", theUser.m_SteamID, Encoding.UTF8.GetBytes(Environment.ProcessId + "\n" + theName));
				Delete("inbox", theUser.m_SteamID);
			}
			sSignedIn = theUser;
			if (!sExitHooked)
			{
				sExitHooked = true;
				AppDomain.CurrentDomain.ProcessExit += delegate { SteamAPI.Shutdown(); };
			}
		}

		public static void SignOut()
		{
			if (sSignedIn == CSteamID.Nil)
			{
				return;
			}
			using (Lock())
			{
				Delete("users", sSignedIn.m_SteamID);
				Delete("inbox", sSignedIn.m_SteamID);
			}
			sSignedIn = CSteamID.Nil;
		}

		public static bool SignedIn
		{
			get { return sSignedIn != CSteamID.Nil; }
		}

		// The name of a user signed in by another run whose process still runs, else null.
		public static string NameOf(CSteamID theUser)
		{
			if (!On)
			{
				return null;
			}
			byte[] data;
			using (Lock())
			{
				data = Read("users", theUser.m_SteamID);
			}
			if (data == null)
			{
				return null;
			}
			string[] parts = Encoding.UTF8.GetString(data).Split('\n');
			try
			{
				using (Process process = Process.GetProcessById(int.Parse(parts[0])))
				{
					return process.HasExited ? null : parts[1];
				}
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		// Appends a P2P packet to theReceiver's inbox.
		public static void SendPacket(CSteamID theReceiver, CSteamID theSender, int theChannel, byte[] theData)
		{
			Append(theReceiver, delegate(BinaryWriter theWriter)
			{
				theWriter.Write((byte)0);
				theWriter.Write(theSender.m_SteamID);
				theWriter.Write(theChannel);
				theWriter.Write(theData.Length);
				theWriter.Write(theData);
			});
		}

		// Appends a callback to theReceiver's inbox: its struct's type and bytes.
		public static void Post<T>(CSteamID theReceiver, T theData)
		{
			byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			Marshal.StructureToPtr(theData, handle.AddrOfPinnedObject(), false);
			handle.Free();
			Append(theReceiver, delegate(BinaryWriter theWriter)
			{
				theWriter.Write((byte)1);
				theWriter.Write(typeof(T).FullName);
				theWriter.Write(bytes.Length);
				theWriter.Write(bytes);
			});
		}

		private static void Append(CSteamID theReceiver, Action<BinaryWriter> theWrite)
		{
			using (Lock())
			{
				string path = PathOf("inbox", theReceiver.m_SteamID);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Append, FileAccess.Write)))
				{
					theWrite(writer);
				}
			}
		}

		// Takes what other runs sent to the signed-in user of this run: packets to SteamNetworking, callbacks to its queue.
		public static void Receive()
		{
			if (sSignedIn == CSteamID.Nil || !File.Exists(PathOf("inbox", sSignedIn.m_SteamID)))
			{
				return;
			}
			byte[] data;
			using (Lock())
			{
				data = Read("inbox", sSignedIn.m_SteamID);
				Delete("inbox", sSignedIn.m_SteamID);
			}
			BinaryReader reader = new BinaryReader(new MemoryStream(data ?? new byte[0]));
			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				if (reader.ReadByte() == 0)
				{
					CSteamID sender = new CSteamID(reader.ReadUInt64());
					int channel = reader.ReadInt32();
					SteamNetworking.Arrive(sSignedIn, sender, channel, reader.ReadBytes(reader.ReadInt32()));
					continue;
				}
				Type type = typeof(SteamShared).Assembly.GetType(reader.ReadString());
				byte[] bytes = reader.ReadBytes(reader.ReadInt32());
				GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
				object value = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
				handle.Free();
				typeof(SteamDispatch).GetMethod("Post").MakeGenericMethod(type).Invoke(null, new object[] { sSignedIn, value });
			}
		}
	}
}

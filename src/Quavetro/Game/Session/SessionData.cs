using System;
using System.Collections;
using System.IO;
using Engine.Common;
using Engine.IO;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Session
{
	/// <summary>
	/// A manager of the game session whose data is kept in one file of the
	/// profile (GetFileName() inside GameSession.DirectoryPath). Its block
	/// starts with the file version and the safe flag (SafeDataBlock).
	/// The safe flag is Correct only for data that was generated whole
	/// (AsyncGenerator) or read whole from its file; exposed (reset) data and
	/// data whose file is missing or broken are not, so the session can tell
	/// that a save must be restored from the backup (GameSession.CheckDataState).
	/// </summary>
	public abstract class SessionData : SafeDataBlock, ISessionData, ISessionChild
	{
		#region Fields

		protected IGameSession mGameSession;

		#endregion

		#region IChild, ISessionChild

		object IChild.Parent
		{
			get { return mGameSession; }
			set { mGameSession = value as IGameSession; }
		}

		public IGameSession GameSession
		{
			get { return mGameSession; }
		}

		public virtual void OnStartSession(IGameSession theGameSession)
		{
		}

		public virtual void OnStopSession(IGameSession theGameSession)
		{
		}

		#endregion

		#region Virtual

		/// <summary>
		/// Name of the data file inside the profile directory.
		/// </summary>
		public virtual string GetFileName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Empties the data: nothing is generated or loaded yet.
		/// </summary>
		public override void Expose()
		{
			base.Expose();
			ResetSafeFlag();
			mLoadedFileVersion = GetFileVersion();
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		/// <summary>
		/// Fills the data of a new world. Overrides yield this first, then add theirs.
		/// </summary>
		public virtual IEnumerator AsyncGenerator()
		{
			mSafeFlag = SafeFlags.Correct;
			mLoadedFileVersion = GetFileVersion();
			yield return null;
		}

		/// <summary>
		/// Loads the data file as a step of a coroutine.
		/// </summary>
		public virtual IEnumerator AsyncLoad()
		{
			Load();
			yield return null;
		}

		public virtual void OnSessionLoaded(IGameSession theGameSession)
		{
		}

		public virtual void OnSessionSaving(IGameSession theGameSession)
		{
		}

		#endregion

		#region Files

		/// <summary>
		/// Full path of the data file, or null while the session has no profile directory.
		/// </summary>
		public string FilePath
		{
			get
			{
				string aFileName = GetFileName();
				if (mGameSession == null || string.IsNullOrEmpty(mGameSession.DirectoryPath) || string.IsNullOrEmpty(aFileName))
				{
					return null;
				}
				return PathEx.Combine(mGameSession.DirectoryPath, aFileName);
			}
		}

		/// <summary>
		/// Reads the data file. False (and the safe flag not Correct) when the
		/// file is missing or can't be read whole.
		/// </summary>
		public virtual bool Load()
		{
			ResetSafeFlag();

			string aPath = FilePath;
			if (aPath == null)
			{
				return false;
			}

			Stream aStream = FileManager.OpenRead(aPath);
			if (aStream == null)
			{
				Debug.LogWarning(string.Format("Session data file '{0}' not found", aPath));
				return false;
			}

			try
			{
				using (StreamReader aReader = new StreamReader(aStream))
				{
					Load(aReader);
				}
				return true;
			}
			catch (Exception anException)
			{
				Debug.LogError(string.Format("Session data file '{0}' is broken: {1}", aPath, anException.Message));
				ResetSafeFlag();
				return false;
			}
		}

		/// <summary>
		/// Writes the data file (the profile directory is created if needed).
		/// </summary>
		public virtual bool Save()
		{
			string aPath = FilePath;
			if (aPath == null)
			{
				return false;
			}

			Stream aStream = FileManager.OpenWrite(aPath);
			if (aStream == null)
			{
				return false;
			}

			try
			{
				using (StreamWriter aWriter = new StreamWriter(aStream))
				{
					Save(aWriter);
				}
				return true;
			}
			catch (Exception anException)
			{
				Debug.LogError(string.Format("Session data file '{0}' not saved: {1}", aPath, anException.Message));
				return false;
			}
		}

		#endregion
	}
}

/*
 * Holds one chat line: sender id, name, text, timestamp and visibility. Dispose only sets a flag
 * and Expose clears the fields, so ChatManager can pool and reuse instances.
 */
using System;
using Steamworks;

namespace Quavetro.Game.Chat
{
	internal class Message : IDisposable
	{
		public const int MaxMessageLength = 200;

		private CSteamID mSteamId = CSteamID.Nil;

		private string mName = string.Empty;

		private string mText = string.Empty;

		private bool mVisible;

		private DateTime mDateTime = DateTime.MinValue;

		private bool mDisposed;

		public bool Visible
		{
			get
			{
				return mVisible;
			}
			set
			{
				mVisible = value;
			}
		}

		public string Text
		{
			get
			{
				return mText;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
		}

		public CSteamID SteamId
		{
			get
			{
				return mSteamId;
			}
		}

		public DateTime DateTime
		{
			get
			{
				return mDateTime;
			}
		}

		public bool Disposed
		{
			get
			{
				return mDisposed;
			}
		}

		public void Dispose()
		{
			if (mDisposed)
			{
				return;
			}
			mDisposed = true;
		}

		/// <summary>
		/// Clears fields only when the message is disposed; a live message keeps its data.
		/// </summary>
		public void Expose()
		{
			if (mDisposed)
			{
				mDisposed = false;
				mSteamId = CSteamID.Nil;
				mName = string.Empty;
				mText = string.Empty;
				mDateTime = DateTime.MinValue;
				mVisible = false;
			}
		}

		/// <summary>
		/// Leaves Visible and the disposed flag unchanged.
		/// </summary>
		public void Set(CSteamID theSteamId, string theName, string theText, DateTime theDateTime)
		{
			mSteamId = theSteamId;
			mName = theName;
			mText = theText;
			mDateTime = theDateTime;
		}

		/// <summary>
		/// An empty or null name gives the text alone; otherwise the result is "name:  text", with
		/// two spaces.
		/// </summary>
		public string GetFormatedText()
		{
			if (string.IsNullOrEmpty(mName))
			{
				return mText;
			}
			return string.Format("{0}:  {1}", mName, mText);
		}
	}
}

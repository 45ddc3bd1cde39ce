/*
 * Keeps a chat log of at most ten messages and reuses Message objects through a pool. VisibleText
 * holds the formatted lines of messages younger than eight seconds. Add appends a message, trims
 * the oldest and rebuilds the text. Update takes the frame delta, checks message ages about once a
 * second and hides the expired ones. ChangeEvent handlers are called after each rebuild, and on
 * removal or clear when asked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quavetro.Game.Session;
using Steamworks;

namespace Quavetro.Game.Chat
{
	public class ChatManager : SessionChild
	{
		public static readonly TimeSpan VisibleTimeSpan = new TimeSpan(0, 0, 8);

		public delegate void EventHandler(ChatManager theChat);

		private EventHandler mChangeEvent;

		/// <summary>
		/// Holds disposed messages for AllocMessage to reuse.
		/// </summary>
		private readonly Stack<Message> mPool = new Stack<Message>();

		private readonly LinkedList<Message> mMessages = new LinkedList<Message>();

		private string mVisibleText = string.Empty;

		private float mChatUpdateTime;

		public const int MaxMessageCount = 10;

		public const float ChatUpdatePeriod = 1f;

		public string VisibleText
		{
			get
			{
				return mVisibleText;
			}
		}

		/// <summary>
		/// Removing the handler before adding it means a handler subscribed twice is still called
		/// once.
		/// </summary>
		public event ChatManager.EventHandler ChangeEvent
		{
			add
			{
				mChangeEvent -= value;
				mChangeEvent += value;
			}
			remove
			{
				mChangeEvent -= value;
			}
		}

		public override void Dispose()
		{
			while (mMessages.Count > 0)
			{
				RemoveFirst(false);
			}
			mPool.Clear();
			mChangeEvent = null;
		}

		public override void Expose()
		{
			mChatUpdateTime = 0f;
			mVisibleText = string.Empty;
		}

		/// <summary>
		/// Subtracting one second keeps the leftover time; 0.7 plus 0.5 leaves 0.2 after a check.
		/// </summary>
		public void Update(float theDelta)
		{
			mChatUpdateTime += theDelta;
			if (mChatUpdateTime < 1.0f)
			{
				return;
			}
			mChatUpdateTime -= 1.0f;
			bool skip = false;
			// Expired messages stay in the list with Visible set to false. The text is rebuilt
			// only if at least one message expired during this pass.
			for (LinkedListNode<Message> node = mMessages.First; node != null; node = node.Next)
			{
				Message message = node.Value;
				if (message.Visible && DateTime.Now - message.DateTime > VisibleTimeSpan)
				{
					message.Visible = false;
					skip = true;
				}
			}
			if (skip)
			{
				mVisibleText = GetVisibleText();
				if (mChangeEvent != null)
				{
					mChangeEvent(this);
				}
			}
		}

		public void Add(CSteamID theSteamId, string theName, string theText, bool theNotify = true)
		{
			Message message = AllocMessage();
			message.Set(theSteamId, theName, theText, DateTime.Now);
			message.Visible = true;
			mMessages.AddLast(message);
			// The eleventh message pushes out the oldest without notifying. Handlers then get a
			// single notify below.
			while (mMessages.Count > MaxMessageCount)
			{
				RemoveFirst(false);
			}
			mVisibleText = GetVisibleText();
			if (mChangeEvent != null && theNotify)
			{
				mChangeEvent(this);
			}
		}

		/// <summary>
		/// Does not rebuild mVisibleText, so VisibleText can still show the removed line until the
		/// next rebuild.
		/// </summary>
		public void RemoveFirst(bool theNotify = true)
		{
			if (mMessages.First != null)
			{
				Message message = mMessages.First.Value;
				mMessages.RemoveFirst();
				FreeMessage(message);
				if (mChangeEvent != null && theNotify)
				{
					mChangeEvent(this);
				}
			}
		}

		public void Clear(bool theNotify = true)
		{
			while (mMessages.Count > 0)
			{
				RemoveFirst(false);
			}
			mVisibleText = string.Empty;
			if (mChangeEvent != null && theNotify)
			{
				mChangeEvent(this);
			}
		}

		public string GetText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			using (LinkedList<Message>.Enumerator enumerator = mMessages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Message current = enumerator.Current;
					stringBuilder.Append(current.GetFormatedText());
					stringBuilder.Append("\n");
				}
			}
			return stringBuilder.ToString();
		}

		public string GetVisibleText()
		{
			StringBuilder stringBuilder = new StringBuilder();
			using (LinkedList<Message>.Enumerator enumerator = mMessages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Message current = enumerator.Current;
					if (current.Visible)
					{
						stringBuilder.Append(current.GetFormatedText());
						stringBuilder.Append("\n");
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Expose resets a pooled message before it is reused.
		/// </summary>
		private Message AllocMessage()
		{
			if (mPool.Count > 0)
			{
				Message message = mPool.Pop();
				message.Expose();
				return message;
			}
			return new Message();
		}

		/// <summary>
		/// Skipping messages that are already disposed keeps the same object from being pushed into
		/// the pool twice.
		/// </summary>
		private void FreeMessage(Message theMessage)
		{
			if (theMessage.Disposed)
			{
				return;
			}
			theMessage.Dispose();
			mPool.Push(theMessage);
		}
	}
}

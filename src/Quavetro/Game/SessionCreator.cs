using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine.Common;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game
{
	/// <summary>
	/// Creates a new world in the active profile: the heroes to make are
	/// given with AddActor (after Reset), then AsyncCreate empties the game
	/// session, lets each of its managers generate its data in the session's
	/// order (the actor manager with the given heroes; the dungeons are
	/// generated into the profile right after the dungeon manager and loaded
	/// into it, before flora and fauna that read their grids), saves the world into the
	/// profile directory, empties the session again and calls back. The
	/// profile is then started (loaded) as any saved game.
	/// </summary>
	public class SessionCreator
	{
		private readonly IGameSession mGameSession;

		private readonly List<ActorData> mActors = new List<ActorData>();

		public SessionCreator(IGameSession theGameSession)
		{
			mGameSession = theGameSession;
		}

		public IGameSession GameSession
		{
			get { return mGameSession; }
		}

		/// <summary>
		/// The player's hero among the heroes to make (null if none).
		/// </summary>
		public ActorData Player
		{
			get
			{
				for (int i = 0; i < mActors.Count; ++i)
				{
					if (mActors[i].Type == ActorDataType.Player)
					{
						return mActors[i];
					}
				}
				return null;
			}
		}

		public void Reset()
		{
			mActors.Clear();
		}

		public ActorData AddActor(ActorDataType theType, string theName, Land theLand, ActorClass theActorClass)
		{
			ActorData aData = new ActorData();
			aData.Type = theType;
			aData.Name = theName;
			aData.Land = theLand;
			aData.ActorClass = theActorClass;
			mActors.Add(aData);
			return aData;
		}

		/// <summary>
		/// Creates the world over the next frames, then calls theCallback.
		/// </summary>
		public void AsyncCreate(SimpleAction theCallback)
		{
			if (mGameSession == null || string.IsNullOrEmpty(mGameSession.DirectoryPath))
			{
				Debug.LogError("SessionCreator: no active profile to create the world in");
				return;
			}

			GameObject aQueueObject = new GameObject("SessionCreator Create", typeof(AsyncActionQueue));
			AsyncActionQueue aQueue = aQueueObject.GetComponent<AsyncActionQueue>();
			aQueue.Add(AsyncCreate());
			aQueue.StartQueue(theCallback);
		}

		private IEnumerator AsyncCreate()
		{
			Debug.Log("Create world...");
			Directory.CreateDirectory(mGameSession.DirectoryPath);

			mGameSession.Reset();

			DungeonGenerator aDungeonGenerator = new DungeonGenerator();
			((IChild)aDungeonGenerator).Parent = this;

			foreach (ISessionChild aChild in mGameSession)
			{
				if (ReferenceEquals(aChild, mGameSession.Actors))
				{
					yield return mGameSession.Actors.AsyncGenerator(mActors);
					continue;
				}

				SessionData aData = aChild as SessionData;
				if (aData != null)
				{
					yield return aData.AsyncGenerator();
				}

				if (ReferenceEquals(aChild, mGameSession.Dungeons))
				{
					yield return aDungeonGenerator.AsyncGenerator();
					// the fauna groups of the dungeons place their troops on its floors and cave chests
					yield return mGameSession.Dungeons.AsyncLoad();
				}
			}

			aDungeonGenerator.Dispose();
			((IChild)aDungeonGenerator).Parent = null;

			mGameSession.Save();
			mGameSession.Reset();
			Debug.Log("World created");
		}
	}
}

/*
 * Keeps the storylines under ushort ids, persisted as Stories.txt with file version 0, and gives
 * them the game balance that they and their tellers read story definitions from. GameUpdate
 * forwards the hour delta to each line, and CreateStoryLine builds a line together with its
 * tellers. The event handler methods attach one handler to, or detach it from, every line that
 * exists at that moment.
 */
using System.Collections;

using Engine.Common;

using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Stories
{
	public class StoryManager : Dictionary<ushort, StoryLine>
	{
		public const uint FileVersion = 0;
		public const string FileName = "Stories.txt";
	
		private readonly GameBalance	mGameBalance;

		public StoryManager(GameBalance theGameBalance)
		{
			mGameBalance = theGameBalance;
		}

		public GameBalance GameBalance {get{return	mGameBalance;}}

		public override uint GetFileVersion()
		{
			return FileVersion;
		}

		public override string GetFileName()
		{
			return FileName;
		}

		public override ushort GetInvalidItemId()
		{
			return ushort.MaxValue;
		}

		/// <summary>
		/// Uses the same wrap-around search as StoryLine.GetUniqueItemId: it starts at Count, wraps
		/// at 65535 and returns ushort.MaxValue only when all lower ids are taken.
		/// </summary>
		public override ushort GetUniqueItemId()
		{
			for (int i = 0; i < 65535; ++i)
			{
				int aCurrentId = Count + i;
				while (aCurrentId >= 65535)
					aCurrentId -= 65535;

				if (!Contains((ushort)aCurrentId))
					return (ushort)aCurrentId;
			}

			// No free id.
			return GetInvalidItemId();
		}

		public override IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();
		}

		public void GameUpdate(float theHourDelta)
		{
			for (int i = Count -1; i >= 0; i--)
			{
				StoryLine aStoryLine = GetByIndex(i);
				if (aStoryLine == null)
					continue;

				aStoryLine.GameUpdate(theHourDelta);
			}
		}

		public StoryLine CreateStoryLine(StoryType theStoryType)
		{
			// CreateTellers adds nothing while the line has no parent balance, so it is called
			// only after Add.
			var aStoryLine = new StoryLine();
			((IOwnerId<ushort>)aStoryLine).Id = GetUniqueItemId();
			Add(aStoryLine);
			aStoryLine.CreateTellers(theStoryType);
			return aStoryLine;
		}

		/// <summary>
		/// Only lines present now get the handler; lines created later must be subscribed
		/// separately. Calling this twice is harmless because TellerEvent drops duplicates.
		/// </summary>
		public void SetEventHandler(StoryLine.TellerEventHandler theHandler)
		{
			for (int i = Count -1; i >= 0; i--)
			{
				StoryLine aStoryLine = GetByIndex(i);
				if (aStoryLine == null)
					continue;

				aStoryLine.TellerEvent += theHandler;
			}
		}

		public void RemoveEventHandler(StoryLine.TellerEventHandler theHandler)
		{
			for (int i = Count -1; i >= 0; i--)
			{
				StoryLine aStoryLine = GetByIndex(i);
				if (aStoryLine == null)
					continue;

				aStoryLine.TellerEvent -= theHandler;
			}
		}
	}
}

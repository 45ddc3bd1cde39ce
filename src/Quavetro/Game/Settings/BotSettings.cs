/*
 * Holds the list of bot minds and stores it as text: a count line in invariant-culture integer
 * form, then each BotMind's own text in order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Quavetro.Game.Bot;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Settings
{
	public class BotSettings : BaseSettings
	{
		public List<BotMind> mBotMinds = new List<BotMind>();

		public BotSettings() : base () {
			FileName = "BotSettings.txt";
		}

		public int Count {
			get { return mBotMinds.Count; }
		}

		public override void Load(StreamReader theReader)
		{
			string str = theReader.ReadLine();
			if (string.IsNullOrEmpty(str))
				return;
			// If the first line is empty or not a number, the method returns before the list is
			// cleared, so the existing minds are kept.
			int count;
			if (!int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
				return;

			mBotMinds.Clear();
			for (int i=0; i<count; ++i) {
				BotMind botMind = new BotMind();
				botMind.Load(theReader);
				mBotMinds.Add(botMind);
			}
		}

		public override void Save(StreamWriter theWriter)
		{
			int count = mBotMinds.Count;
			theWriter.WriteLine(mBotMinds.Count);
			for (int i=0; i<count; ++i) {
				BotMind botMind = mBotMinds[i];
				botMind.Save(theWriter);
			}
		}

		public BotMind Get(int theIndex)
		{
			// An out-of-range index, including a negative one, gives null rather than throwing.
			if (theIndex >= mBotMinds.Count || theIndex < 0)
				return null;
			return mBotMinds[theIndex];
		}
	}
}

/*
 * Tracks which game balance is selected and the list of known balances, stored as settings.txt in
 * the folder the path container gives for the balance-folder key. Load can take a balance name
 * that overrides the stored selection. ReadData then restores the list and sets CurrBalanceIndex
 * from it, and GetBalancePath turns the selected name into a folder path. WriteData and ReadData
 * share one field order: the selected name, the count, then each name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Engine.IO;
using Engine.Storage;
using Engine.Common;

using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class BalanceSettings : DataBlock
	{
		readonly PathContainer mPaths;

		/// <summary>
		/// Each Load call sets this, including to null. When it is non-null, ReadData takes it
		/// instead of the stored name.
		/// </summary>
		string preferedBalanceName = null;
		
		public string CurrBalanceName = "test_1";
		public int CurrBalanceIndex = 0;

		public List<string> Balances = new List<string>();

		public BalanceSettings(PathContainer thePaths)
		{
			mPaths = thePaths;
		}

		public void Load(string name = null)
		{
			preferedBalanceName = name;

			string path = PathEx.Combine (mPaths.Get ("game_balance_folder"), "settings.txt");
			
			var stream = FileManager.OpenRead (path);
			if (stream != null)
			{
				using (StreamReader reader = new StreamReader (stream))
				{
					Load (reader);
				}
			}
			else
				UnityEngine.Debug.Log (DLog.system + "game balance settings file not found!");
		}

		public void Save()
		{
			var stream = FileManager.OpenWrite (PathEx.Combine (mPaths.Get ("GAME_BALANCE_FOLDER"), "settings.txt"));
			if (stream == null)
				return;

			using (var writer = new StreamWriter (stream))
			{
				Save (writer);
			}
		}

		public string GetBalancePath()
		{
			return PathEx.Combine (mPaths.Get("GAME_BALANCE_FOLDER"), CurrBalanceName);
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			writer.Write (CurrBalanceName);
			writer.Write (Balances.Count);
			for (int i = 0; i < Balances.Count; ++i)
			{
				writer.Write (Balances[i]);	
			}
		}
		
		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			Balances.Clear ();
			string storedBalanceName = reader.ReadString ();
			CurrBalanceName = preferedBalanceName != null ? preferedBalanceName : storedBalanceName;
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i)
			{
				Balances.Add (reader.ReadString());
			}

			// If the chosen name is not in the list, CurrBalanceIndex keeps its earlier value.
			// Example: with list [a, b] and preferred name b, the index becomes 1.
			if (Balances.Contains (CurrBalanceName))
				CurrBalanceIndex = Balances.IndexOf (CurrBalanceName);
		}
	}
}

/*
 * Saves and loads a scene's list of grid points as a text file, opened through FileManager. Save
 * writes the point count on one line and then each point in turn. Load reads the same layout back
 * in the same order.
 */
using System.Collections.Generic;
using System.IO;

using Engine.IO;

using Quavetro.Game.Base;
using Quavetro.Game.Fauna;

using UnityEngine;

namespace Quavetro.Game.Settings
{
    public class StoneGridSettings : BaseSettings
    {
        private string mSceneName;

        public string sceneName
        {
            get { return mSceneName; }
            // Keeps FileName tied to the scene, e.g. "Cave" gives "CaveStonesGrid.txt".
            set { mSceneName = value; FileName = mSceneName + "StonesGrid.txt"; }
        }

        public List<FaunaGridPoint> points = new List<FaunaGridPoint>();

		public StoneGridSettings ()
		{
			// sceneName is still null here, so FileName starts as plain "StonesGrid.txt".
			FileName = sceneName + "StonesGrid.txt";
		}

		public override Stream OpenRead (string thePath)
		{
			return FileManager.OpenRead (thePath);
		}

		public override Stream OpenWrite (string thePath)
		{
			return FileManager.OpenWrite (thePath);
		}

		public override void Load (StreamReader theReader)
		{
            // Clearing first makes a load replace the list rather than append to it.
            points.Clear();

			// Throws if the count line is missing or not a number.
			int count = int.Parse(theReader.ReadLine());
			for( int i = 0; i < count; i++ )
			{
                points.Add(new FaunaGridPoint());
		
				points[i].Load (theReader);
			}
		}

		public override void Save (StreamWriter theWriter)
		{
            theWriter.WriteLine(points.Count.ToString());
			for( int i = 0; i < points.Count; i++)
			{
				points[i].Save(theWriter);
			}
		}

    
    }
}

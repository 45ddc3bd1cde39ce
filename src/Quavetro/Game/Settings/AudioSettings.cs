using System.Collections.Generic;
using System.IO;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The sounds of the scenes: ambient sounds and music tracks. The block
	/// holds the two counts, the ambient sounds' blocks then the tracks' follow.
	/// </summary>
	public class AudioSettings : BaseSettings
	{
		public List<SoundData> ambientSounds = new List<SoundData>();

		public List<SoundData> soundTracks = new List<SoundData>();

		private int mAmbientCount;

		private int mTrackCount;

		public AudioSettings()
		{
			FileName = "AudioSettings.txt";
		}

		public string[] GetAllAmbientSounds(string theSceneName)
		{
			return GetSoundNames(ambientSounds, theSceneName);
		}

		public string[] GetAllSoundTracks(string theSceneName)
		{
			return GetSoundNames(soundTracks, theSceneName);
		}

		public SoundData GetMusicSoundData(string theSceneName, string theSoundName)
		{
			for (int i = 0; i < soundTracks.Count; ++i)
			{
				SoundData aData = soundTracks[i];
				if (aData.sceneName == theSceneName && aData.soundName == theSoundName)
				{
					return aData;
				}
			}
			return null;
		}

		private static string[] GetSoundNames(List<SoundData> theList, string theSceneName)
		{
			List<string> aNames = new List<string>();
			for (int i = 0; i < theList.Count; ++i)
			{
				if (theList[i].sceneName == theSceneName)
				{
					aNames.Add(theList[i].soundName);
				}
			}
			return aNames.ToArray();
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mAmbientCount = reader.ReadInt();
			mTrackCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(ambientSounds.Count);
			writer.Write(soundTracks.Count);
		}

		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
			ambientSounds = LoadList(theReader, mAmbientCount);
			soundTracks = LoadList(theReader, mTrackCount);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			for (int i = 0; i < ambientSounds.Count; ++i)
			{
				ambientSounds[i].Save(theWriter);
			}
			for (int i = 0; i < soundTracks.Count; ++i)
			{
				soundTracks[i].Save(theWriter);
			}
		}

		private static List<SoundData> LoadList(StreamReader theReader, int theCount)
		{
			List<SoundData> aList = new List<SoundData>(theCount);
			for (int i = 0; i < theCount; ++i)
			{
				SoundData aData = new SoundData();
				aData.Load(theReader);
				aList.Add(aData);
			}
			return aList;
		}
	}
}

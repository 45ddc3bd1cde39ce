/*
 * Keeps display, frame rate, vsync, audio volume, language and hint preferences, serializes them
 * as a versioned data block, and applies them to Unity's Screen and QualitySettings. LoadSettings
 * is the usual entry point. It builds the resolution list, then loads the settings file. If that
 * fails, it picks default language and resolution and saves them. It then applies the result
 * through SetSettings. ResolutionId and LanguageId translate between stored values and list
 * positions for menus, and ShowHints changes are pushed to OnShowHitChanged subscribers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UniRx;
using Rewired;

using Engine;
using Engine.IO;
using Engine.Storage;
using Quavetro.Game.Gui;

namespace Quavetro.Game.Utils
{
	public class GameSettings : VerDataBlock
	{
		private bool				isFullscreen;
		private int    				maxFps = 200;
		private bool				showHints = true;
		private bool   				vsync = true;
		/// <summary>
		/// Holds strings of the form "WxH", built by InitResolutions; ResolutionId indexes into it.
		/// </summary>
		public String[]  			resolutions;

		public int  				gameWidth = 1024;
		public int  				gameHeight = 768;
		public float 				soundValue = 0.5f;
		public float 				musicValue = 0.5f;
		public float 				ambientValue = 0.5f;
		public string 				language = "en";

		public const string		RewiredPlayerID = "Player0";
		public readonly Subject<bool> OnShowHitChanged = new Subject<bool>();

		#region Properties

		public bool  	IsFullscreen
		{
			get { return isFullscreen; }
			set { isFullscreen = value; }
		}
		
		public bool ShowHints
		{
			get { return showHints; }
			set
			{
				// Only a real change is stored and published, so setting the same value does not
				// notify subscribers.
				if( showHints != value )
				{
					showHints = value;
					OnShowHitChanged.OnNext(showHints);
				}
			}
		}

		public bool	VSync
		{
			get { return vsync; }
			set { vsync = value; }
		}
		
		public int	MaxFps
		{
			get { return maxFps;}
			set { maxFps = value; }
		}

		public int ResolutionId
		{
			get
			{
				// Needs resolutions to be filled first. A size missing from the list, such as
				// 1000x700, yields index 0.
				string resolutionString = gameWidth.ToString() + "x" + gameHeight.ToString();
				int resolutionId = Array.IndexOf(resolutions, resolutionString);
				return resolutionId < 0 ? 0 : resolutionId;
			}
			set
			{
				int id = value;
				if (resolutions == null)
					return;
				
				if (id < 0 || id >= resolutions.Length)
					return;

				// For example, "1920x1080" splits into 1920 and 1080; a string without an "x"
				// leaves the size unchanged.
				string[] width_height = resolutions[id].Split('x');

				if (width_height.Length >= 2)
				{
					gameWidth = Int32.Parse(width_height[0]);
					gameHeight = Int32.Parse(width_height[1]);
				}
			}
		}

		public int LanguageId
		{
			get {
				// langArray and prefixLangArray are parallel, so the code's index is also the
				// display-name index. An unknown code gives 0.
				int idPrefix = Array.IndexOf(prefixLangArray, language);
				if (idPrefix < 0)
				{
					return 0;
				}
				int id = Array.IndexOf(langArray, langArray[idPrefix]);
				return id < 0 ? 0 : id;
			}
			set
			{
				// Out-of-range ids are ignored; for example, id 1 stores "ru".
				if (value < 0 || value >= langArray.Length)
					return;
				
				string temp = langArray[value];
				int idPrefix = Array.IndexOf(langArray, temp);
				if (idPrefix >= 0)
				{
					language = prefixLangArray[idPrefix];
				}
			}
		}

		/// <summary>
		/// Entries must stay in the same order as prefixLangArray, because the two arrays are
		/// matched by index.
		/// </summary>
		public static readonly string[] langArray = 
		{ 
			"English",  "Русский", 
			"Deutsch", "Español", "Français", "Italiano",  "Português-Br", "Polski", 
			"Türkçe", "简体中文", "日本語", "한국어", "Magyar"
		};

		public static readonly string[] prefixLangArray = 
		{ 
			"en", "ru", 
			"de", "es", "fr", "it", "ptbr", "pl", 
			"tr", "zn", "jp", "ko", "hu"
		}; 
		#endregion


		#region Base overrides
		public const uint FileVersion = 1;

		public override uint GetFileVersion()
		{
			return FileVersion;
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			// Fields are read in exactly the order WriteData writes them, so any change to one
			// method must be mirrored in the other.
			reader.TryRead(out language);
			reader.TryRead(out gameWidth);
			reader.TryRead(out gameHeight);
			reader.TryRead(out isFullscreen);
			reader.TryRead(out vsync);
			reader.TryRead(out maxFps);
			reader.TryRead(out soundValue);
			reader.TryRead(out musicValue);
			reader.TryRead(out ambientValue);
			reader.TryRead(out showHints);
		}
		
		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(language);
			writer.Write<int>(gameWidth);
			writer.Write<int>(gameHeight);
			writer.Write<bool>(isFullscreen);
			writer.Write<bool>(vsync);
			writer.Write<int>(maxFps);
			writer.Write(soundValue);
			writer.Write(musicValue);
			writer.Write(ambientValue);
			writer.Write<bool>(showHints);
		}

		#endregion


		#region Public interface
		static Dictionary<string, int> arq;
		
		public bool Load()
		{
			// Existence is checked on the full streaming-assets path, but the stream is opened
			// through FileManager with the bare name.
			string fileName = Kernel.Paths.Get("GAME_SETTINGS");
			string fullPath =  PathEx.Combine(Application.streamingAssetsPath, fileName); 

			if (!File.Exists(fullPath))
				return false;

			Stream stream = FileManager.OpenRead( fileName );
			if (stream == null)
				return false;

			using (StreamReader reader = new StreamReader(stream))
			{
				// Returning false here makes LoadSettings rebuild the defaults and save over this
				// file.
				if (reader.Peek() == 'E') // It's an encrypted entity
				{
					return false;
				}
				else
				{
					// Reading binary settings
					Load( reader );
				}
				
			}
			return true;
		}

		public void Save()
		{
			string fileName = Kernel.Paths.Get("GAME_SETTINGS");

			fileName =  PathEx.Combine(Application.streamingAssetsPath, fileName);

			// A failed write is only logged, so the in-memory settings stay in effect.
			try
			{
				using (StreamWriter win = new StreamWriter(fileName))
				{
					Save(win);
				}
			}
			catch (Exception e)
			{
				//if we can't open the file, nothing we can do
				Debug.LogWarningFormat("GameSetting.Save('{0}') error. Msg='{1}'", fileName, e.Message);
			}
		}

		public void LoadSettings()
		{
			// Runs before Load so ResolutionId has a list to work with.
			InitResolutions();
			if ( !Load() )
			{
				SetDefaultLanguage();
				SetDefaultResolution();
				Save();
			}
			SetSettings();
		}

		public void SaveSettings()
		{
			Save();
		}

		public void SetSettings()
		{
			// Resolution
			if (gameWidth != 0 && gameHeight != 0)
			{
				Screen.SetResolution(gameWidth, gameHeight, isFullscreen);
			}
			else
			{
				//USING DEFAULT SETTINGS
				Screen.SetResolution(1024, 768, true);
			}
			Application.targetFrameRate = maxFps;
			// A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
			QualitySettings.vSyncCount = vsync ? 1 : 0;
		}

		#endregion


		#region Init/Set
		private void InitResolutions()
		{
			Resolution[] resol = Screen.resolutions;
			List<string> reslist = new List<string>();

			for (int i = 0; i < resol.Length; i++)
			{
				// Keeps landscape modes whose integer width/height ratio is below 2. For example,
				// 1920/1080 is 1, so it is kept, while 2560/1080 is 2, so it is dropped.
				if (resol[i].width > resol[i].height && resol[i].width / resol[i].height < 2)
				{
					string resolstring = resol[i].width.ToString() + "x" + resol[i].height.ToString();
					reslist.Add(resolstring);
				}
			}

			// The current desktop resolution is always offered, and Distinct removes it if it was
			// already listed.
			reslist.Add(Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString());

			resolutions = reslist.ToArray().Distinct().ToArray();
		}
		private void SetDefaultResolution()
		{
			Resolution[] resol = Screen.resolutions;

			// Fullscreen is the default except when GM.GetNameOS() reports "Linux".
			if (GM.GetNameOS() == "Linux")
			{
				isFullscreen = false;
			}
			else
			{
				isFullscreen = true;
			}
			
			// Goes through the property, so subscribers are notified if hints were off.
			ShowHints = true;
			
			gameWidth = Screen.currentResolution.width;
			gameHeight = Screen.currentResolution.height;
			
			// On Linux, or when the current width reads 0, uses the last entry of
			// Screen.resolutions if there is one.
			if (gameWidth == 0 || GM.GetNameOS() == "Linux")
			{
				if (resol.Length > 0)
				{
					gameWidth = resol[resol.Length-1].width;
					gameHeight = resol[resol.Length-1].height;
				}
			}
		}

		private void SetDefaultLanguage()
		{
			// Maps the Steam client language to a code in prefixLangArray. Unlisted languages, or
			// no initialized Steam, give "en".
			if (SteamManager.Initialized)
			{
				String SteamLang = Steamworks.SteamUtils.GetSteamUILanguage();
				switch (SteamLang)
				{
					case "russian":
						language = "ru";
						break;
					case "english":
						language = "en";
						break;
					case "german":
						language = "de";
						break;
					case "french":
						language = "fr";
						break;
					case "italian":
						language = "it";
						break;
					case "brazilian":
						language = "ptbr";
						break;
					case "polish":
						language = "pl";
						break;
					case "schinese":
						language = "zn";
						break;
					case "japanese":
						language = "jp";
						break;
					case "koreana":
						language = "ko";
						break;
					default:
						language = "en";
						break;
				}
			}
			else
			{
				language = "en";
			}
		}

		#endregion

	}
}

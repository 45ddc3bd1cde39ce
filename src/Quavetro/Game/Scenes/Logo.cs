/*
 * Plays the intro movie on the background mesh with its sound through the AudioSource, and fades
 * in localized captions at set times. A state number steps the scene: 1 while the company logo
 * runs for logoTime seconds, 2 once the skip text and trigger appear, and 0 after the loader
 * accepts the switch to the main menu, which is asked for when the movie stops or any key is
 * pressed.
 */
using System;
using Quavetro.Game.Base;
using Engine.Localization;
using UnityEngine;
using TMPro;
using Engine;

namespace Quavetro.Game.Scenes
{
	public class Logo:SceneBehaviour
	{
	    public MeshRenderer backgroundMesh;
	    public GameObject trigger;
		public MovieTexture movie;

		public TextMeshPro skipLabel;
		public string keySkipText;

		public float logoTime = 1f;
		public int state;
	    public float fadeDuration = 0.3f;

		public TextMeshPro text;

		[Serializable]
		public class VideoText
		{
			public string key;
			public float time;
		}
		public VideoText[] videoTexts;

		private AnimatedVideoText animText;
		float videoPlayTime = 0f;
		float videoTextTime = 0f;
		bool isShowTexts;
		int index;

		private readonly ILocalization mLocalization;

		public Logo()
		{
			mLocalization = DContainer.Resolve<ILocalization>();
		}
		
		protected override void Start()
		{
			base.Start();

			if (backgroundMesh == null)
			{
				PrintLogNull("background mesh");
				// Returning here leaves state at 0 and captions off, so Update does nothing on
				// later frames.
				return;
			}
			
			if (movie == null)
			{
				PrintLogNull("movie");
				return;
			}

			StartVideos();
		}
		void StartVideos ()
		{
			PrintLog("start videos");

			state = 1;

			skipLabel.text = string.Empty;

			InitializeVideo();
			GetComponent<AudioSource>().Play();
			movie.Play();

			if (trigger != null)
			{
				trigger.SetActive(false);
			}

			animText = new AnimatedVideoText(text);
			animText.Duration = fadeDuration;
			isShowTexts = true;
		}
		
		private void InitializeVideo()
		{
			backgroundMesh.material.mainTexture = movie;
			GetComponent<AudioSource>().clip = movie.audioClip;
			if (Kernel.GameSettings != null)
			{
				GetComponent<AudioSource>().volume = Kernel.GameSettings.musicValue;
			}
		}

		private void Update()
		{
			if (isShowTexts)
			{
				UpdateVideoTexts();
			}
			UpdateVideoStates();
		}

		private void UpdateVideoTexts()
		{
			videoTextTime += Time.deltaTime;
			// Each entry's time counts from the start, and the caption is shown fadeDuration early
			// so its fade ends on time: with time 5 and fadeDuration 0.3 it appears once more than
			// 4.7 seconds have passed.
			if (videoTextTime > videoTexts[index].time - fadeDuration)
			{
				string text = mLocalization.Get(videoTexts[index].key);
				if (index < videoTexts.Length - 1)
				{
					animText.ShowText(text);
					index ++;
				}
				else
				{
					this.text.text = string.Empty;
					animText.ShowText(string.Empty);
				}
			}

			animText.Update();
		}

		private void UpdateVideoStates()
		{
			if (state == 1)
			{
				videoPlayTime += Time.deltaTime;
				if (videoPlayTime >= logoTime)
				{
					PrintLog("end play company logo");

					if (trigger != null)
					{
						trigger.SetActive(true);
					}

					UpdateText();
					state = 2;
				}
			}
			
			else if (state == 2)
			{
				if (!movie.isPlaying || UnityEngine.Input.anyKey)
				{
					LoadNextScene(Location.MainMenu);
				}
			}
		}

		private void LoadNextScene(Location nameScene)
		{
			PrintLog("next scene " + nameScene.ToString());

			// If the loader is busy, state stays 2 and the switch is tried again next frame.
			if (Kernel.SceneLoader.SwitchToScene(nameScene))
			{
				state = 0;
			}
		}

	    private void UpdateText()
	    {
	        skipLabel.text = mLocalization.Get(keySkipText);
	    }

		public void PrintLog(string log)
		{
			
		}
		public void PrintLogNull(string log)
		{
			
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}

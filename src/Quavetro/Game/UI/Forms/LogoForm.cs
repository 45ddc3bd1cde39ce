/*
 * Plays an intro movie with its audio track and timed subtitles, then switches to the main menu
 * scene. A small state value moves from playing (1) to skippable (2) once LogoDuration seconds
 * have passed, at which point the skip button appears. In the skippable state, the end of the
 * movie or any key press loads the main menu, and a successful scene switch sets the state to 0 so
 * the check stops.
 */
using System;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.UI.Logo;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Logo form.
	/// </summary>
	public class LogoForm : Engine.UI.Forms.Form
	{
		#region Supporting Declarations

		/// <summary>
		/// Subtitle key.
		/// </summary>
		[Serializable]
		public class SubtitleKey
		{
			public string TextId;
			/// <summary>
			/// Seconds from the start of subtitle playback at which this key's text should be fully
			/// shown.
			/// </summary>
			public float Time;
		}

		#endregion

		#region Fields

		// Settings

		[SerializeField, FieldName("Movie Texture")]
		private MovieTexture mMovieTexture;
		[SerializeField, FieldName("Video Image")]
		private RawImage mVideoImage;
		[SerializeField, FieldName("Skip Button")]
		private Button mSkipButton;
		[SerializeField, FieldName("Subtitles View")]
		private SubtitlesView mSubtitlesView;

		public float LogoDuration = 1.0f;
		public SubtitleKey[] SubtitleKeys;

		// State

		private int mState = 0;
		private float mVideoPlayTime = 0;
		private float mSubtitlesTime = 0;
		private bool mSubtitlesRun = false;
		private int mSubtitlesIndex = 0;

		#endregion

		#region Constants

		/// <summary>
		/// The name of the prefab.
		/// </summary>
		public const string PrefabName = "Logo";
		
		#endregion

		#region Creation & Cleanup
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public LogoForm() {}

		#endregion

		#region Object Model

		/// <summary>
		/// Gets the duration of subitles fading.
		/// </summary>
		/// <value>
		/// The duration of subitles fading.
		/// </value>
		public float SubtitlesFadeDuration
		{
			get { return mSubtitlesView != null ? mSubtitlesView.FadeDuration : 0.1f; }
		}

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected void Start()
		{
			StartVideos();
		}

		#endregion

		#region Player / Channel

		/// <summary>
		/// Creates the video player.
		/// </summary>
		private void StartVideos()
		{
			mState = 1;

			InitializeVideo();

			AudioSource lSource = GetComponent<AudioSource>();
			if (lSource != null)
			{
				lSource.Play();
			}
			if (mMovieTexture != null)
			{
				mMovieTexture.Play();
			}

			if (mSkipButton != null)
			{
				// The skip button stays hidden until UpdateVideoStates reaches the skippable
				// state.
				mSkipButton.gameObject.SetActive(false);
			}

			// Subtitles are only processed when at least one key exists, which keeps
			// UpdateSubtitles from indexing an empty array.
			mSubtitlesRun = SubtitleKeys != null && SubtitleKeys.Length > 0;
		}

		private void InitializeVideo()
		{
			if (mVideoImage != null && mVideoImage.material != null)
			{
				// Feeds the movie frames to the raw image through its material's main texture.
				mVideoImage.material.mainTexture = mMovieTexture;
			}

			AudioSource lSource = GetComponent<AudioSource>();
			if (lSource != null)
			{
				lSource.clip = mMovieTexture.audioClip;
				if (Kernel.GameSystem != null)
				{
					// The audio volume follows the music setting from the game settings.
					lSource.volume = Kernel.GameSettings.musicValue;
				}
			}
		}

		private void Update()
		{
			if (mSubtitlesRun)
			{
				UpdateSubtitles();
			}

			UpdateVideoStates();
		}

		private void UpdateSubtitles()
		{
			mSubtitlesTime += Time.deltaTime;

			// Text is shown one fade duration early so the fade finishes on time, e.g. a key at
			// 3.0 s with a 0.1 s fade is shown once the elapsed time passes 2.9 s.
			if (mSubtitlesTime > SubtitleKeys[mSubtitlesIndex].Time - SubtitlesFadeDuration)
			{
				string lTextId = SubtitleKeys[mSubtitlesIndex].TextId;
				if (mSubtitlesIndex < SubtitleKeys.Length - 1)
				{
					mSubtitlesView.ShowTextId(lTextId);
					++mSubtitlesIndex;
				}
				else
				{
					// The last key's text is never shown: reaching its time clears the view, and
					// since the index no longer advances this repeats every later frame.
					mSubtitlesView.ShowTextId(string.Empty);
				}
			}
		}

		/// <summary>
		/// Updates states.
		/// </summary>
		private void UpdateVideoStates()
		{
			// State 1 counts playing time against LogoDuration; state 2 waits for the end of the
			// movie or a key press; state 0 does nothing.
			if (mState == 1)
			{
				mVideoPlayTime += Time.deltaTime;
				if (mVideoPlayTime >= LogoDuration)
				{
					if (mSkipButton != null)
					{
						mSkipButton.gameObject.SetActive(true);
					}
					mState = 2;
				}
			}
			else if (mState == 2)
			{
				if (!mMovieTexture.isPlaying || UnityEngine.Input.anyKey)
				{
					LoadMainMenu();
				}
			}
		}

		/// <summary>
		/// Loads the main menu scene.
		/// </summary>
		public void LoadMainMenu()
		{
			if (Kernel.SceneLoader.SwitchToScene(Location.MainMenu))
			{
				// The state only returns to 0 after a successful switch, so a failed switch is
				// retried on the next frame.
				mState = 0;
			}
		}

		#endregion
	}
}

// Stand-in for UnityEngine.SceneManagement (Unity engine): SceneManager, Scene, LoadSceneMode.
// Scenes are not written: a load only destroys the old scene's root objects (not DontDestroyOnLoad) at the
// end of the frame and reports the new scene active.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		private string mName;
		private int mBuildIndex;

		internal Scene(string theName, int theBuildIndex)
		{
			mName = theName;
			mBuildIndex = theBuildIndex;
		}

		public string name
		{
			get { return mName ?? ""; }
		}

		/** The index it was loaded by, -1 when loaded by name. */
		public int buildIndex
		{
			get { return mName == null ? -1 : mBuildIndex; }
		}
	}

	public static class SceneManager
	{
		internal static Scene sActiveScene;

		public static Scene GetActiveScene()
		{
			return sActiveScene;
		}

		public static void LoadScene(string theSceneName)
		{
			LoadSceneAsync(theSceneName, LoadSceneMode.Single).mReadyFrame = Time.sFrameCount;
		}

		public static void LoadScene(string theSceneName, LoadSceneMode theMode)
		{
			LoadSceneAsync(theSceneName, theMode).mReadyFrame = Time.sFrameCount;
		}

		public static void LoadScene(int theSceneIndex)
		{
			LoadSceneAsync(theSceneIndex, LoadSceneMode.Single).mReadyFrame = Time.sFrameCount;
		}

		public static void LoadScene(int theSceneIndex, LoadSceneMode theMode)
		{
			LoadSceneAsync(theSceneIndex, theMode).mReadyFrame = Time.sFrameCount;
		}

		public static AsyncOperation LoadSceneAsync(string theSceneName)
		{
			return LoadSceneAsync(theSceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string theSceneName, LoadSceneMode theMode)
		{
			return EngineHost.QueueScene(theSceneName, -1, theMode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(int theSceneIndex)
		{
			return LoadSceneAsync(theSceneIndex, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int theSceneIndex, LoadSceneMode theMode)
		{
			return EngineHost.QueueScene(theSceneIndex.ToString(), theSceneIndex, theMode == LoadSceneMode.Additive);
		}
	}
}

// Namespaces that the game only imports.
namespace UnityEngine.Assertions
{
	internal static class NamespaceHolder
	{
	}
}

namespace UnityEngine.Audio
{
	internal static class NamespaceHolder
	{
	}
}

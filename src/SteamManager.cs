using Steamworks;
using UnityEngine;

/// <summary>
/// Keeps the Steam API alive: initializes it once, pumps its callbacks every frame and shuts it down with the object.
/// </summary>
public class SteamManager : MonoBehaviour
{
	private static SteamManager sInstance;
	private bool mInitialized;

	private static SteamManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return sInstance;
		}
	}

	public static bool Initialized
	{
		get
		{
			SteamManager anInstance = Instance;
			return anInstance != null && anInstance.mInitialized;
		}
	}

	private void Awake()
	{
		if (sInstance != null)
		{
			Destroy(gameObject);
			return;
		}

		sInstance = this;
		DontDestroyOnLoad(gameObject);

		mInitialized = SteamAPI.Init();
		if (!mInitialized)
		{
			Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed.");
		}
	}

	private void OnDestroy()
	{
		if (sInstance != this)
			return;

		sInstance = null;

		if (!mInitialized)
			return;

		mInitialized = false;
		SteamAPI.Shutdown();
	}

	private void Update()
	{
		if (!mInitialized)
			return;

		SteamAPI.RunCallbacks();
	}
}

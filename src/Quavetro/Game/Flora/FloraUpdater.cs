/*
 * Turns the plants of the current scene's flora group into GameObjects and keeps their active
 * state in line with time of day, drought and player visibility. Its dependencies are resolved
 * from the engine container when it is constructed. StartScene creates objects for all born plants
 * and enables a five-second cycle in Update. Each cycle either walks the group in a coroutine
 * (single player) or has the multiplayer server send a plant-update event. StopScene stops the
 * cycle and any running coroutines.
 */
using System.Collections;

using UnityEngine;

using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Flora
{

public class FloraUpdater : MonoBehaviour
{
    public delegate void OnPlantDestroy(Plant plant, string sceneName);

    private GameObject floraContainer;

    private float mAsyncUpdateTime = 0.0f;
    private bool mRun = false;

    public OnPlantDestroy onPlantDestroy = null;


    protected FloraUpdater() : base()
	{
        Engine.DContainer.TryResolve(out mFlora);
        Engine.DContainer.TryResolve(out mSceneLoader);
        Engine.DContainer.TryResolve(out mGameSession);
        Engine.DContainer.TryResolve(out mGameBalance);
        Engine.DContainer.TryResolve(out mGameTimer);
    }

    public void AsyncUpdateInstances()
	{
        StartCoroutine(AsyncUpdateFlora());
    }

    void Start()
    {
        PreparePrefabs();
    }

    void Update()
    {
        if (!mRun)
            return;

        mAsyncUpdateTime += Time.deltaTime;
        // The period is subtracted rather than reset, so leftover time carries over. For example,
        // 5.01 seconds leaves 0.01. At most one cycle runs per frame.
        if (mAsyncUpdateTime > sUpdatePeriod)
        {
            mAsyncUpdateTime -= sUpdatePeriod;
            if (GM.IsMultiplayer())
            {
                if (Kernel.Multiplayers.IsServer())
                {
                    Kernel.Multiplayers.SendEvent(MultiplayerEvent.PLANT_UPDATE);
                }
            }
            else
            {
                AsyncUpdateInstances();
            }
        }
    }

    public void StartScene()
    {
        if (mRun)
            return;

        mRun = true;
        InstantiateFlora();
    }

    public void StopScene()
    {
        if (!mRun)
            return;

        mRun = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// For every level of every plant, creates the normal and wizened prefab instances, deactivates
    /// them and destroys them.
    /// </summary>
    public void PreparePrefabs()
    {
        foreach (Quavetro.Game.Settings.Plant aPlantData in mGameBalance.Plants)
        {
            foreach (Quavetro.Game.Settings.PlantLevel theLevel in aPlantData.Levels)
            {
                var aPlant = Utility.CreateInstance(theLevel.NormalPrefabName);
                if (aPlant != null)
                {
                    aPlant.SetActive(false);
                    Destroy(aPlant);
                }

                aPlant = Utility.CreateInstance(theLevel.WizenPrefabName);
                if (aPlant != null)
                {
                    aPlant.SetActive(false);
                    Destroy(aPlant);
                }
            }
        }
    }

    public void InstantiateFlora()
    {
		FloraGroup aGroup = mFlora.Get(mSceneLoader.location); if (aGroup == null) return;

        for (int anIndex = aGroup.Count - 1; anIndex >= 0; anIndex--)
		{
			Plant aPlant = aGroup.GetByIndex(anIndex);
			if (!aPlant.Borned) continue;
			InstantiatePlant(aPlant);
		}
    }

    /// <summary>
    /// Returns true for any born, living plant, whether or not a new object was made. A new
    /// object's active state ignores whether players can see it.
    /// </summary>
    public bool InstantiatePlant(Plant thePlant)
    {
        if (thePlant == null || !thePlant.Borned || thePlant.Dying || thePlant.Dead)
            return false;

        if (!thePlant.Instatiated)
        if (InstantiatePlantRaw(thePlant))
        if (thePlant.Instatiated)
        {
            thePlant.GameObject.SetActive(GetPlantActivity(thePlant, true));
        }

        return true;
    }

	private IEnumerator AsyncUpdateFlora()
	{
        FloraGroup aGroup = mFlora.Get(mSceneLoader.location); if (aGroup == null) yield break;

        for (int anIndex = aGroup.Count - 1; anIndex >= 0; anIndex--)
		{
			Plant aPlant = aGroup.GetByIndex(anIndex);
			if (aPlant == null || !aPlant.Borned)
				continue;

            yield return AsyncUpdatePlant(aPlant);
        }
	}


	/// <summary>
	/// A plant without an object gets one, made inactive if a player sees it, and nothing else
	/// happens this cycle. Otherwise the active state is changed only while no player sees the
	/// plant, and at most one switch happens per call.
	/// </summary>
	public IEnumerator AsyncUpdatePlant(Plant thePlant)
	{
		if (thePlant == null || !thePlant.Borned || thePlant.Dying || thePlant.Dead)
            yield break;

		bool aPlantActive = GetPlantActivity(thePlant, true);
        bool aPlantSees = IsPlayersSeePlant(thePlant);

        if (!thePlant.Instatiated)
        {
			if (InstantiatePlantRaw(thePlant))
			if (thePlant.Instatiated)
			{
				thePlant.GameObject.SetActive(GetPlantActivity(thePlant, false));
			}

            yield break;
        }

		if (!aPlantSees)
		{
			if (!thePlant.GameObject.activeSelf && aPlantActive)
			{
				thePlant.GameObject.SetActive(true);
				yield break;
			}

			if (thePlant.GameObject.activeSelf && !aPlantActive)
			{
                thePlant.GameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Builds the object under the shared container at the plant's world position. It adds the
	/// component type chosen by the plant type, plus an HpOwner, then initializes the
	/// PlantBehaviour with the plant. Any exception is logged and reported as false.
	/// </summary>
	private bool InstantiatePlantRaw(Plant thePlant)
	{
		if (thePlant == null || thePlant.Instatiated ||
            !thePlant.Borned || thePlant.Dying || thePlant.Dead)
            return false;

		try
		{
			GameObject aGameObject = new GameObject(thePlant.DataId);
			GameObject aContainer = GetContainer();
			aGameObject.transform.parent = aContainer.transform;
			aGameObject.transform.position = thePlant.GetWorldPosition();

			var aType = Quavetro.Game.Settings.Plant.GetComponentType(thePlant.Type);
            aGameObject.AddComponent(aType);

            var aPlantBehaviour = aGameObject.GetComponent<PlantBehaviour>();
            aGameObject.AddComponent<HpOwner>();

            aPlantBehaviour.Initialize(thePlant);
		}
		catch
		{
            Debug.LogWarningFormat("Plant '{0}' instantiate error", thePlant.DataId.Color(Color.green));
			return false;
		}

		return true;
	}

	/// <summary>
	/// The container is created once, at the origin, and reused for all plants.
	/// </summary>
	private GameObject GetContainer()
	{
		if (floraContainer != null)
			return floraContainer;

		floraContainer = new GameObject("FloraContainer");
		floraContainer.transform.position = new Vector3(0, 0, 0);

		return floraContainer;
	}


	public bool IsPlayersSeePlant(Plant thePlant)
	{
		return mGameSession.Actors.IsPlayersSeePlant(thePlant);
	}

	/// <summary>
	/// The rules are checked in this order. First, a plant seen by a player is inactive unless
	/// players are ignored. Next, its activity period must be All or match the current part of day,
	/// so a night plant is inactive during the day. Last, a desert plant is active only during
	/// drought.
	/// </summary>
	public bool GetPlantActivity(Plant thePlant, bool theIgnorePlayers = false)
	{
		if (!theIgnorePlayers)
		if (IsPlayersSeePlant(thePlant))
			return false;

		if (thePlant.ActivityPeriod != Quavetro.Data.PlantActivityPeriod.All &&
		    thePlant.ActivityPeriod != mGameTimer.PartOfDay	)
		   return false;

		if (thePlant.DesertPlant && !thePlant.Drought)
		   return false;

        return true;
	}

    public void RemoveMyself()
    {
		Destroy(gameObject);
    }

    public void PrintLog(string log)
    {
    }

	private readonly FloraManager mFlora;
	private readonly SceneLoader mSceneLoader;
	private readonly IGameSession mGameSession;
    private readonly GameBalance mGameBalance;
    private readonly DayCycleManager mGameTimer;

	/// <summary>
	/// Seconds between update cycles, measured with Time.deltaTime.
	/// </summary>
	private const float sUpdatePeriod = 5.0f;
}

}

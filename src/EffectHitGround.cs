/*
 * Binds the attached particle system's collision planes to the transforms of every object tagged
 * Road, searching only on an enable after the flag is cleared; the handler on the scene loader's
 * loading-end event clears it, so the next enable rebinds planes for the newly loaded scene.
 */
using UnityEngine;
using Quavetro.Game;

public class EffectHitGround : MonoBehaviour
{
    public bool initialized;

    void Awake()
    {
        SceneLoader loader = Engine.DContainer.Resolve<SceneLoader>();
        loader.LoadingEnd += ReInitialize;
    }

    void OnDestroy()
    {
        Engine.DContainer.Resolve<SceneLoader>().LoadingEnd -= ReInitialize;
    }

    private void ReInitialize(SceneLoader theLoader)
    {
        this.initialized = false;
    }

    void OnEnable()
    {
        if (!initialized)
        {
            GameObject[] theRoads = GameObject.FindGameObjectsWithTag("Road");
            ParticleSystem theSytem = this.GetComponent<ParticleSystem>();
            ParticleSystem.CollisionModule theCollisionModule = theSytem.collision;
            for (int i = 0; i < theRoads.Length; ++i)
            {
                theCollisionModule.SetPlane(i, theRoads[i].transform);
            }
            initialized = true;
        }
    }

    void OnDisable()
    {
    }
}

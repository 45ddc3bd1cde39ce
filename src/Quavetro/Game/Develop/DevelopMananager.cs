/*
 * Creates a "Develop" object carrying a DevelopInitializer, calls AddPanel and then Kill on it,
 * and then loads the scene that Locations names for Location.DEV.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game.Base;

namespace Quavetro.Game.Develop
{
    public class DevelopMananager
    {
        public void Initialize()
        {
            var obj = new GameObject("Develop", typeof(DevelopInitializer));
            var devInitialize = obj.GetComponent<DevelopInitializer>();
            devInitialize.AddPanel();
            devInitialize.Kill();

            SceneManager.LoadScene(Locations.GetName(Location.DEV));
        }
    }
}

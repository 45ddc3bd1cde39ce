/*
 * Development helper that creates a parentless instance named Dev on request and can destroy its
 * own game object.
 */
using Quavetro.Game.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quavetro.Game.Develop
{
    public class DevelopInitializer : MonoBehaviour
    {
        public void AddPanel()
        {
            var panel = Utility.CreateInstance("Dev", null);
            panel.name = "Dev";
        }

        public void Kill()
        {
            Destroy(gameObject);
        }
    }
}

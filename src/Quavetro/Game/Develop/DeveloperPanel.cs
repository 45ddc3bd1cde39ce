/*
 * Singleton behaviour that re-parents itself under the kernel's system object and toggles a
 * DevelopConsole dashboard child each time the backquote key is released. It also finds a child
 * named "NameScene" and blanks that TextMesh's text on every physics step.
 */
using Quavetro.Game.Develop;
using Engine.Components;
using UnityEngine;

namespace Quavetro.Game.Develop
{
    public class DeveloperPanel : SingletonBehaviour<DeveloperPanel>
    {
        public bool showConsole = false;

        private Transform label;
        private TextMesh textMesh;
        private GameObject dashboard;

        private void Start()
        {
            transform.parent = Kernel.GameSystem.SystemObject.transform;

            if (label == null && transform.Find("NameScene"))
                label = transform.Find("NameScene");

            textMesh = label.GetComponent<TextMesh>();
        }

        private void FixedUpdate()
        {
            textMesh.text = string.Empty;
        }

        private void Update()
        {
            if (UnityEngine.Input.GetKeyUp(KeyCode.BackQuote))
            {
                // Destroy takes effect at the end of the frame and Unity's null check then reports
                // the field as null, so the next toggle creates a new dashboard.
                showConsole = !showConsole;
                if (showConsole)
                    CreateConsole();
                else
                    DeleteConsole();
            }
        }

        private void CreateConsole()
        {
            if (dashboard == null)
            {
                dashboard = new GameObject("[Developer_Dashboard]");
                dashboard.AddComponent<DevelopConsole>();
                dashboard.transform.parent = transform;
            }
        }

        private void DeleteConsole()
        {
            if (dashboard != null)
                Destroy(dashboard);
        }
    }
}

/*
 * Puts the stored helpText into a TextMeshPro label or clears it; the Unity callbacks have empty
 * bodies.
 */
using UnityEngine;
using Quavetro.Game.Utils;
using TMPro;

namespace Quavetro.Game.Entities
{
    public class StaticHelp : MonoBehaviour
    {
        #region Fields

        public TextMeshPro label = null;
        public string key = string.Empty;

        private string helpText = string.Empty;
        #endregion
        #region Unity Methods
        void Awake()
		{
        }
		
		void UpdateText ()
		{
			if (label != null)
			{
			}
		}
        #endregion
		void Update()
		{
			
		}

		/// <summary>
		/// Show and Hide do nothing when no label is assigned. Hide writes an empty string rather
		/// than disabling the label.
		/// </summary>
		void Show()
		{
			
            if (label != null)
                label.text = helpText;
        }

		void Hide()
		{
	            if (label != null)
                label.text = string.Empty;

		}

        void OnDestroy()
        {}
    }
}

/*
 * A base component for workshop views. On expose, it finds a LoadingBar named "[LoadingBar]" under
 * the upgrade button and hooks the bar's start, stop and end callbacks to virtual upgrade methods,
 * and on dispose it unhooks them. Subclasses override these methods; by default only EndUpgrade
 * does anything.
 */
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.Components;
using Engine.Components.Extenstions;
using Engine.UI;
using Quavetro.Game.Audio;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Gui;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Button = Quavetro.Game.Gui.BuildingButton;

namespace Quavetro.Game.Buildings 
{
    public class WorkshopBaseBehaviour : ResettableComponent
    {
        [UnityEngine.Serialization.FormerlySerializedAs("mainUpgradeButton")]
        [SerializeField]
        [FieldName("Button")]
        protected Button mUpgradeButton;
        protected LoadingBar mTimeBar;
        private const string timeBarName = "[LoadingBar]";
        public WorkshopBaseBehaviour()
        {
        }
        protected override void OnExpose()
        {
            base.OnExpose();
            // With no button, or no bar of that name under it, nothing is hooked and the upgrade
            // methods are never called from here.
            mTimeBar = mUpgradeButton != null ? mUpgradeButton.gameObject.FindRecursive<LoadingBar>(timeBarName) : null;
            if (mTimeBar != null)
            {
                mTimeBar.onStart += StartUpgrade;
                mTimeBar.onStop += StopUpgrade;
                mTimeBar.onEnd += EndUpgrade;
            }
        }

        protected override void OnDispose()
        {
            if (mTimeBar != null)
            {
                // These are the same handlers added in OnExpose; clearing the reference afterwards
                // makes a repeated dispose do nothing.
                mTimeBar.onStart -= StartUpgrade;
                mTimeBar.onStop -= StopUpgrade;
                mTimeBar.onEnd -= EndUpgrade;
                mTimeBar = null;
            }
            base.OnDispose();
        }
        public virtual void StartUpgrade()
        {
        }
        public virtual void StopUpgrade()
        {
        }

        /// <summary>
        /// Overrides should call the base method to keep the end_build sound at this object's
        /// transform.
        /// </summary>
        public virtual void EndUpgrade()
        {
            Kernel.SoundManager.Play("end_build", false, 1, transform, false);
        }

    }
}

/*
 * Declares a form type whose only member is its prefab name constant.
 */
using UnityEngine;

namespace Assets.Scripts.Quavetro.Game.UI.Forms
{
    public class SafeForm : global::Engine.UI.Forms.Form
    {
        public const string PrefabName = "Safe";
    }
}

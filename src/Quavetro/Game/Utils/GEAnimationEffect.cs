/*
 * Editor drawing for a list of animation effects. DrawAnimationEffects shows a foldout. When the
 * foldout is open, it hands the list to DrawIList with two callbacks: one labels each entry and
 * the other draws its fields. Those callbacks receive only the item and its index, so the editor
 * base and the anim-name choices are kept in static fields for the length of the call and cleared
 * afterwards.
 */
namespace Quavetro.Game.Utils
{
    using System.Collections.Generic;
    using Quavetro.Game.Settings;

    public static class GEAnimationEffect
    {
        /// <summary>
        /// Set only while DrawAnimationEffects runs. DrawAnimationEffect dereferences it, so
        /// calling that method on its own throws NullReferenceException.
        /// </summary>
        private static GEBase sBase = null;
        private static string[] sAnimationNames;

        public static void DrawAnimationEffects(this GEBase theBase, IList<AnimationEffect> theList,
            string theFolderName, string theFolderKey, ref int theItemIndex, string[] theAnimationNames,
            Engine.Localization.ILocalization theLocalization)
        {
            if(theBase == null)
                return;

            sBase = theBase;
            sAnimationNames = theAnimationNames;

            bool needShowDropdown;
            theBase.Foldout(theFolderName, theFolderKey, out needShowDropdown);

            if(needShowDropdown)
            {
                // The list's key is the folder name with "i" appended, so "Effects" becomes
                // "Effectsi".
                theBase.DrawIList<AnimationEffect, byte>(theList, ref theItemIndex,
                    DrawAnimationEffect,
                    GetAnimationEffectName,
                    theFolderName + "i");
            }

            sBase = null;
            sAnimationNames = null;
        }

        public static string GetAnimationEffectName(AnimationEffect theAnimationEffect,
            int theIndex)
        {
            // For example, index 3 with AnimName "Idle" and PrefabName "Dust" gives "3 Idle =
            // 'Dust'".
            return theIndex.ToString() + " " + theAnimationEffect.AnimName + " = \'" + theAnimationEffect.PrefabName + "\'";
        }

        public static void DrawAnimationEffect(AnimationEffect theAnimationEffect,
            int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theAnimationEffect).Id = sBase.Field("Anim Name", theAnimationEffect.AnimName);
            ((Engine.Common.IOwnerId<string>)theAnimationEffect).Id = sBase.DropDownList("Anim Name", theAnimationEffect.AnimName,
                sAnimationNames, sAnimationNames);
            theAnimationEffect.PrefabName = sBase.Field("Prefab Name", theAnimationEffect.PrefabName);
            theAnimationEffect.Loop = sBase.Field("Loop", theAnimationEffect.Loop);
            theAnimationEffect.Delay = sBase.Field("Delay", theAnimationEffect.Delay);
            theAnimationEffect.Position.x = sBase.Field("Position X", theAnimationEffect.Position.x);
            theAnimationEffect.Position.y = sBase.Field("Position Y", theAnimationEffect.Position.y);
            theAnimationEffect.Angle = sBase.Field("Angle", theAnimationEffect.Angle);
        }
    }
}

/*
 * Edits a list of animation sounds in the editor. A foldout gates a DrawIList call whose callbacks
 * label each sound entry and edit its anim name, sound name, volume, loop flag and delay. The
 * editor base and the anim-name choices sit in static fields only while DrawAnimationSounds runs,
 * so the callbacks depend on being invoked from inside it.
 */
namespace Quavetro.Game.Utils
{
    using System.Collections.Generic;
    using Quavetro.Game.Settings;

    public static class GEAnimationSound
    {
        /// <summary>
        /// Null outside DrawAnimationSounds and reset after each call, so no editor base is held
        /// between draws.
        /// </summary>
        private static GEBase sBase = null;
        private static string[] sAnimationNames;

        public static void DrawAnimationSounds(this GEBase theBase, IList<AnimationSound> theList,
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
                theBase.DrawIList<AnimationSound, byte>(theList, ref theItemIndex,
                    DrawAnimationSound,
                    GetAnimationSoundName,
                    theFolderName + "i");
            }

            sBase = null;
            sAnimationNames = null;
        }

        public static string GetAnimationSoundName(AnimationSound theAnimationSound,
            int theIndex)
        {
            // For example, index 0 with AnimName "Walk" and SoundName "Step" gives "0 Walk =
            // 'Step'".
            return theIndex.ToString() + " " + theAnimationSound.AnimName + " = \'" + theAnimationSound.SoundName + "\'";
        }

        public static void DrawAnimationSound(AnimationSound theAnimationSound,
            int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theAnimationSound).Id = sBase.Field("Anim Name", theAnimationSound.AnimName);
            ((Engine.Common.IOwnerId<string>)theAnimationSound).Id = sBase.DropDownList("Anim Name", theAnimationSound.AnimName,
                sAnimationNames, sAnimationNames);
            theAnimationSound.SoundName = sBase.Field("Sound Name", theAnimationSound.SoundName);
            theAnimationSound.Volume = sBase.Field("Sound Volume", theAnimationSound.Volume);
            theAnimationSound.Loop = sBase.Field("Loop", theAnimationSound.Loop);
            theAnimationSound.Delay = sBase.Field("Delay", theAnimationSound.Delay);
        }
    }
}

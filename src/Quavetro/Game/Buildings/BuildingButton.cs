/*
 * Drives the progress bar and looping craft sound for one side's building button. Initialize wires
 * the bar's start, stop and end callbacks, and ShowCraftAnimation starts the bar and a looping
 * sound. When the bar stops or ends, the callbacks silence that sound and, in multiplayer,
 * re-enable the button whose id is chosen by side. At most one craft sound player is held at a
 * time, because every path stops the previous one before replacing or clearing it.
 */
using System;
using UnityEngine;
using Quavetro.Game.Gui;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.UI.Components;
using Engine.Audio;
using Engine.UI.Forms;

namespace Quavetro.Game.Buildings
{
    [Serializable]
    public class BuildingButton
    {
        public BuildingSide                         side;
        public LoadingBar                           timeBar;
        public Quavetro.Game.Gui.BuildingButton       buttonMain;

        private AudioPlayer                         mCreateSoundPlayer;
        /// <summary>
        /// Indexed by craft type: ShowCraftAnimation clamps larger types to the last entry, and
        /// PlayWoodSound always uses entry 1.
        /// </summary>
        private readonly string[]                   mCreateSoundNames = new string[]{ String.Empty, "craft_wood_fortress", "craft_clay_fortress", "craft_stone_fortress"};

        /// <summary>
        /// Maps the side to the multiplayer button id, which is re-enabled after a craft stops or
        /// ends.
        /// </summary>
        public  MP_BuildingButton   BuildingButtonID        { get { return side == BuildingSide.Left ? MP_BuildingButton.MiniBuildingLeft : MP_BuildingButton.MiniBuildingRight; } }

        #region Buildings manipulation

        private Building    building
        {
            get
            {
                if (!Locations.IsGound(Kernel.SceneLoader.location))
                    return null;

                var group = Kernel.GameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand);
                if (group == null)
                    return null;

			    return side == BuildingSide.Left ? group.LeftBuilding : group.RightBuilding;
            }
        }

        #endregion	// Buildings manipulation

        /// <summary>
        /// Must run before ShowCraftAnimation, so that stopping or finishing the bar reaches
        /// StopCreate and EndCreate.
        /// </summary>
        public void Initialize()
        {
            timeBar.onStart = DisableButtons;
            timeBar.onStop = StopCreate;
            timeBar.onEnd = EndCreate;
        }

        private void DisableButtons()
        {
        }

        public void ShowCraftAnimation(int time, int type)
        {
            // The incoming time is divided by 100, so a time of 250 gives the bar 2.5.
            timeBar.StartTime(time / 100.0f);

            if (type != -1)
            {
                // Stops any running loop first so two craft sounds never overlap.
                if (mCreateSoundPlayer != null)
                {
                    mCreateSoundPlayer.Stop();
                    mCreateSoundPlayer = null;
                }

                //4 - number of regular crafts sound names in mCreateSoundNames
                var craftIndex = type;
                // Clamps to the last name, so with four entries a type of 7 plays index 3.
                if (craftIndex >= mCreateSoundNames.Length)
                    craftIndex = mCreateSoundNames.Length - 1;

                mCreateSoundPlayer = Kernel.SoundManager.Play(mCreateSoundNames[craftIndex], true, 1F);
            }
            else
            {
                // A type of -1 skips the lookup and falls back to the wood sound.
                PlayWoodSound();
            }
        }

        private void StopCreate()
        {
            if (mCreateSoundPlayer != null)
            {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
            }

            if (GM.IsMultiplayer())
                Kernel.Multiplayers.BuildingButtonEnable(BuildingButtonID);
        }

        private void EndCreate()
        {
            if (mCreateSoundPlayer != null)
            {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
            }

            // Unlike StopCreate, a finished craft also plays a completion sound before the button
            // is re-enabled.
            Kernel.SoundManager.Play("end_build");

            if (GM.IsMultiplayer())
                Kernel.Multiplayers.BuildingButtonEnable(BuildingButtonID);
        }

        private void PlayWoodSound()
        {
            if (mCreateSoundPlayer != null)
            {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
            }

            mCreateSoundPlayer = Kernel.SoundManager.Play(mCreateSoundNames[1], true, 1F);
        }
    }
}

/*
 * Drives a scene-transition door. Two sprites show whether it is open or closed, and setting
 * UpLocation or DownLocation arms the inherited move handler that closes the door and loads that
 * location. Opening and closing run the base door first and then refresh the sprites. When
 * notification is requested, it also plays a sound and, in multiplayer, broadcasts the change with
 * the current scene location and DoorID.
 */
using UnityEngine;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Players;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Base
{
	public class Door : BaseDoor
    {
        public SpriteRenderer       openDour;
        public SpriteRenderer       closeDour;

        public string               downScene           = null;
        public string               upScene             = null;

        /// <summary>
        /// Cast to int and sent as the door identifier in multiplayer open and close events.
        /// </summary>
        private GameDoorID          doorID;

        private Location            mUpLocation             = Location.Unknown;
        private Location            mDownLocation           = Location.Unknown;
        
        public  GameDoorID          DoorID
        {
            get { return doorID; }
            set { doorID = value; }
        }

        public Location             UpLocation
        {
            get { return mUpLocation; }
            // Assigning a different location other than Unknown sets the move-up handler to
            // OnMoveUp, replacing any handler already there. Assigning Unknown clears it, and
            // assigning the current value does nothing.
            set { if (mUpLocation != value) { mUpLocation = value; if (mUpLocation != Location.Unknown) { mMoveUpEvent = OnMoveUp; } else { mMoveUpEvent = null; } } }
        }

        public Location             DownLocation
        {
            get { return mDownLocation; }
            set { if (mDownLocation != value) { mDownLocation = value; if (mDownLocation != Location.Unknown) { mMoveDownEvent = OnMoveDown; } else { mMoveDownEvent = null; } } }
        }

        protected override void OnOpenDoor(bool theNotify = true)
        {
            base.OnOpenDoor(theNotify);
            UpdateState();

            // No sound plays when an open event is set or theNotify is false. With theNotify
            // false, nothing is sent over the network either.
            if (mOpenEvent == null && theNotify)
            {
                Kernel.SoundManager.Play("door_open", false, 1.0f, transform, false);
            }

            if (theNotify && GM.IsMultiplayer())
            {
                Kernel.Multiplayers.SendEvent(MultiplayerEvent.DOOR_OPEN, (int)Kernel.SceneLoader.location, (int)doorID, 0, string.Empty);
            }
        }

        protected override void OnCloseDoor(bool theNotify = true)
        {
            base.OnCloseDoor(theNotify);
            UpdateState();

            if (mOpenEvent == null && theNotify)
            {
                Kernel.SoundManager.Play("door_close", false, 1.0f, transform, false);
            }

            if (theNotify && GM.IsMultiplayer())
            {
                Kernel.Multiplayers.SendEvent(MultiplayerEvent.DOOR_CLOSE, (int)Kernel.SceneLoader.location, (int)doorID, 0, string.Empty);
            }
        }

        private void UpdateState()
        {
            // The inherited open flag picks which sprite shows, and a missing renderer is skipped.
            if (closeDour != null) closeDour.enabled = !mOpened;
            if (openDour != null) openDour.enabled = mOpened;
        }
 
        protected void OnMoveDown(BaseDoor theDoor)
        {
            // Acts on the door passed in, not on this one, so that door's own DownLocation decides
            // the target. Anything that is not a Door is ignored.
            Door door = theDoor as Door;
            if(door == null)
            {
                return;
            }

            door.Close();
            Kernel.SceneLoader.SwitchToScene(door.DownLocation);
        }
        protected void OnMoveUp(BaseDoor theDoor)
        {
            Door door = theDoor as Door;
            if (door == null)
            {
                return;
            }

            door.Close();
            Kernel.SceneLoader.SwitchToScene(door.UpLocation);
        }
    }
}

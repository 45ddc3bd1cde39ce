/*
 * Represents a door on a dungeon tile that stays hidden until Create runs. Initialize stores its
 * tile coordinates and labels the text mesh with the row. UpdateState shows both door objects only
 * once the door is created, and enables the renderer that matches the inherited open flag. Opening
 * or closing always plays a sound, and in a multiplayer session with theNotify true it sends the
 * tile and the new open state.
 */
using UnityEngine;
using TMPro;
using Engine.Attributes;
using Engine.Geom2d;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;

namespace Quavetro.Game.Entities
{
	public class DungeonDoor : BaseDoor
	{
		[SerializeField, FieldName("Closed Door")]      
		private GameObject          mClosedDoor             = null;
		[SerializeField, FieldName("Opened Door")]      
		private GameObject          mOpenedDoor             = null;
        [SerializeField, FieldName("Text Mesh")]
        private TextMeshPro         mTextMesh               = null;
        

        /// <summary>
        /// Set only by Create and never cleared here; until then both door objects stay inactive.
        /// </summary>
        private bool                mCreated                = false;
        private Vector2i            mTilePos                = Vector2i.Zero;

		public int                  TileX                   { get { return mTilePos.x; } }
		public int                  TileY                   { get { return mTilePos.y; } }
        public Vector2i             TilePos                 { get { return mTilePos; } }
        public bool                 Created                 { get { return mCreated; } }

        protected override void OnOpenDoor(bool theNotify = true)
		{
			base.OnOpenDoor(theNotify);
			UpdateState();

            Kernel.SoundManager.Play("door_open", false, 1.0f, transform, false);
            if (theNotify && Kernel.GameSession.IsMultiplayer)
            {
                Kernel.Multiplayers.DungeonDoorOpen(TileX, TileY, true);
            }
        }

		protected override void OnCloseDoor(bool theNotify = true)
		{
			base.OnCloseDoor(theNotify);
			UpdateState();

            Kernel.SoundManager.Play("door_close", false, 1.0f, transform, false);
            if(theNotify && Kernel.GameSession.IsMultiplayer)
            {
                Kernel.Multiplayers.DungeonDoorOpen(TileX, TileY, false);
            }
        }

		public void Initialize(int theTileX, int theTileY)
		{
			mTilePos.x = theTileX;
			mTilePos.y = theTileY;

			if (mTextMesh != null)
			{
				// Only the Y coordinate is shown, so Initialize(3, 7) writes 7.
				mTextMesh.text = mTilePos.y.ToString();
			}

			UpdateState();
		}

		public void UpdateState()
		{
			if (mClosedDoor != null)
			{
				mClosedDoor.gameObject.SetActive(mCreated);
				mClosedDoor.GetComponent<Renderer>().enabled = !mOpened;
			}

			if (mOpenedDoor != null)
			{
				mOpenedDoor.gameObject.SetActive(mCreated);
				mOpenedDoor.GetComponent<Renderer>().enabled = mOpened;
			}
		}

        public bool Create()
        {
            // A second call changes nothing and returns false, so the caller can tell whether this
            // call created the door.
            if (mCreated) return false;
            mCreated = true;
            UpdateState();
            return true;
        }
	}
}

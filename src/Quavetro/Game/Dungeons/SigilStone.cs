/*
 * Shows a sigil stone whose sprite is picked by ID from a serialized list, and lets the player
 * collect it. Set gives the trigger PressStone as its post action, and PressStone starts a
 * two-second craft on the player whose completion calls GetSigil. In single player, GetSigil adds
 * the item, reports the grid coordinates through onGetSigil and destroys the object. In
 * multiplayer, it destroys the object and reports the coordinates and ID to the multiplayer
 * service.
 */
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public class SigilStone : MonoBehaviour
    {
        [Serializable]
        public class Sigil
        {
            public string ID;
            public Sprite img;
        }
        public ActiveElement trigger;
        public SpriteRenderer spriteRenderer;

        public Sigil[] sigils;

        public string ID;

        private int x, y;

        public delegate void OnTileAction(int theX, int theY);
        public OnTileAction onGetSigil;

        private readonly IGameSession mGameSession;

        /// <summary>
        /// The session is resolved from the container here; if that fails, GetSigil does nothing.
        /// </summary>
        public SigilStone()
        {
            Engine.DContainer.TryResolve(out mGameSession);
        }

        private void Awake()
        {
            // Hands the sprite renderer to the trigger, which can then drive it as part of its own
            // rendering.
            trigger.InitSubRenderers(new[] { spriteRenderer.GetComponent<Renderer>() });
        }

        public void Set(string ID, int x, int y)
        {
            Debug.Log("Set sigil ID = " + ID + " x - " + x + " y - " + y);
            var newSprite = Get(ID).img;
            // If the sprite or renderer is missing, nothing is stored, including the ID and
            // coordinates.
            if (newSprite != null)
            {
                
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = newSprite;
                    this.ID = ID;
                    if (trigger != null)
                    {
                        trigger.PostAction = PressStone;
                        trigger.PlayerTurnIsRequired = true;
                    }
                    this.x = x; this.y = y;
                }
            }
        }

        Sigil Get(string ID)
        {
            Sigil sigil = null;

            // Linear search that returns the first sigil with a matching ID, or null if none
            // matches.
            for (int i = 0; i < sigils.Length; i++)
            {
                if(ID == sigils[i].ID)
                {
                    sigil = sigils[i];
                    break;
                }
            }

            return sigil;
        }

        bool PressStone()
        {
            // Returns whether the craft started; GetSigil runs only when the two-second craft
            // completes.
            return Kernel.GameSession.Actors.Player.Controller.GetBehaviour<CraftBehaviour>().Craft(2f, GetSigil);
        }

        void GetSigil()
        {
            if (mGameSession == null) return;

            Player player = mGameSession.Actors.Player;
            if (player == null) return;

            if (!mGameSession.IsMultiplayer)
            {
                player.Behaviour.AddItemOrDrop(ID);
                if (onGetSigil != null) onGetSigil(x, y);
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
                Kernel.Multiplayers.GetSigil(x, y, ID);
            }
        }
    }
}

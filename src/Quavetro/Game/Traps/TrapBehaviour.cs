/*
 * Shows a placed trap, catches creatures that walk into its trigger collider, and gives the catch
 * and the trap's own pack to the player when the trap is picked up. Initialize links a Trap data
 * object in both directions through mTrap.Behaviour, and OnDestroy breaks that link again. Pickup
 * starts from the trigger's PostAction. In single player OnPickup calls PickUp directly, and in
 * multiplayer it passes the request to the session's Multiplayer. A successful PickUp disposes the
 * Trap and starts Fly, which moves the sprite toward the player and then destroys the object.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna;
using Quavetro.Game.Session;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using Engine.Components.Extenstions;
using static Quavetro.Game.Kernel;
using System.Collections;
using UnityEngine;

namespace Quavetro.Game.Traps
{
    public class TrapBehaviour : MonoBehaviour
    {
        [FieldName("Trigger")]
        [SerializeField]
        private ActiveElement mTrigger;
        [FieldName("ItemRenderer")]
        [SerializeField]
        private SpriteRenderer mItemRenderer;
        [SerializeField]
        [FieldName("ShadowRenderer")]
        private SpriteRenderer mShadowRenderer;
        protected Trap mTrap;
        /// <summary>
        /// Filled in the constructor, where TryResolve leaves it null when nothing is registered,
        /// so the code checks it before use.
        /// </summary>
        protected readonly IGameSession mGameSession;
        protected readonly SceneLoader mSceneLoader;

        public TrapBehaviour()
        {
            DContainer.TryResolve<IGameSession>(out mGameSession);
            DContainer.TryResolve<SceneLoader>(out mSceneLoader);
        }

        /// <summary>
        /// Fly sets this before its first yield, so it is already true when PickUp returns, and a
        /// second PickUp during the flight is refused.
        /// </summary>
        public bool IsFly { get; protected set; }

        public Trap Trap
        {
            get { return mTrap; }
        }

        public int ItemCount
        {
            // Reports 0 while no Trap is bound.
            get { return mTrap != null ? mTrap.ItemCount : 0; }
        }

        protected void Awake()
        {
            gameObject.layer = LayerMask.NameToLayer("Game");
            // A 1x4 trigger collider is added only when the object has none, so a collider set up
            // in the prefab keeps its own size and trigger flag.
            var aCollider = gameObject.GetComponent<BoxCollider2D>();
            if (aCollider == null)
            {
                aCollider = gameObject.AddComponent<BoxCollider2D>();
                aCollider.size = new Vector2(1, 4);
                aCollider.isTrigger = true;
            }

            // Layers change only when all three serialized references are set. In dungeons both
            // sprites go to the UI layer; elsewhere the item goes to Decals and the shadow to
            // Game.
            if (mItemRenderer != null && mShadowRenderer != null && mTrigger != null)
            {
                if (mSceneLoader != null && Quavetro.Game.Base.Locations.IsDungeon(mSceneLoader.location))
                {
                    mItemRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
                    mShadowRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
                }
                else
                {
                    mItemRenderer.gameObject.layer = LayerMask.NameToLayer("Decals");
                    mShadowRenderer.gameObject.layer = LayerMask.NameToLayer("Game");
                }
            }
        }

        public void Start()
        {
            if (mTrigger != null)
            {
                // Interacting through the trigger within range 6 runs OnPickup, and its bool
                // result is returned to the trigger.
                mTrigger.SetActionRange(6);
                mTrigger.PostAction = OnPickup;
            }

            // In dungeons the trigger and both sprites switch to the same transparent shader, and
            // the sprites are registered as the trigger's sub-renderers.
            if (mSceneLoader != null && Quavetro.Game.Base.Locations.IsDungeon(mSceneLoader.location))
            {
                Shader aShader = Shader.Find("Transparent/Diffuse");

                if (mTrigger != null && mItemRenderer != null && mShadowRenderer != null)
                {
                    mTrigger.defaultShader = aShader;

                    mItemRenderer.material.shader = aShader;
                    mShadowRenderer.material.shader = aShader;

                    mTrigger.InitSubRenderers(new[] {
                        mItemRenderer.GetComponent<Renderer>(),
                        mShadowRenderer.GetComponent<Renderer>()
                    });
                }
            }
        }

        protected void OnDestroy()
        {
            // Clears the back-reference so the Trap no longer points at a destroyed behaviour.
            if (mTrap != null)
            {
                mTrap.Behaviour = null;
                mTrap = null;
            }
        }

        protected void OnTriggerEnter2D(Collider2D theCollider)
        {
            // A catch needs an empty trap and a passed chance roll. The roll runs before the
            // collider is inspected, so any collider entering uses up a roll.
            if (mTrap != null && !mTrap.IsValidCreature && CheckChance())
            {
                var aCreatureBehaviour = theCollider.gameObject.GetComponent<CreatureBehaviour>();
                if (aCreatureBehaviour != null && aCreatureBehaviour.Data != null)
                {
                    // Only creatures the trap accepts by their data id give a result. Others walk
                    // through untouched.
                    var aCreature = mTrap.GetCreature(aCreatureBehaviour.Data.Id);
                    if (aCreature != null)
                    {
                        // When the creature has no Creature object, -1 is sent in the packet
                        // instead of its id.
                        var aItemId = aCreatureBehaviour.Creature != null ? aCreatureBehaviour.Creature.Id : -1;
                        // Send multiplayer packet.
                        if (mGameSession != null &&  mGameSession.IsMultiplayer)
                        {
                            mGameSession.Multiplayer.SendServerEvent(MultiplayerEvent.TRAP_CATCH, mTrap.Id, aItemId, 0, aCreature.ItemId);
                        }
                        // The caught item id is stored before ShowCreature, because ShowCreature
                        // looks up the child object by that id.
                        mTrap.CreatureItemId = aCreature.ItemId;
                        ShowCreature();
                        aCreatureBehaviour.SilentDie();
                    }
                }
            }
        }

        public void Initialize(Trap theTrap)
        {
            mTrap = theTrap;
            if (mTrap != null)
            {
                mTrap.Behaviour = this;
            }
            // Turns on the child named after any creature the Trap already holds, so a restored
            // trap shows its catch.
            ShowCreature();
        }

        private bool OnPickup()
        {
            // Returns false without a session. Single player returns PickUp's result. Multiplayer
            // returns true once the request is sent and leaves the pickup itself to the
            // multiplayer layer.
            if (mGameSession == null)
            {
                return false;
            }

            if (!mGameSession.IsMultiplayer)
            {
                return PickUp();
            }

            if (mTrap != null)
            {
                mGameSession.Multiplayer.TryTakeTrap(mTrap);
            }
            return true;
        }

        public bool PickUp()
        {
            var aPlayer = mGameSession != null ? mGameSession.Actors.Player : null;
            if (IsFly || mTrap == null || mTrap.Pack == null || aPlayer == null)
            {
                return false;
            }

            int aCount = 0;
            // Take creature
            if (mTrap.IsValidCreature)
            {
                // Room for one creature item is checked first, so a full inventory returns false
                // before anything changes.
                aCount = aPlayer.Inventory.CanAddItemToBags(mTrap.CreatureItemId, 1);
                if (aCount == 0)
                {
                    return false;
                }
                // Hide creature
                HideCreature();
                // Pickup creature
                var aPack = mGameSession.Packs.Create(mTrap.CreatureItemId, 1, "NULL");
                // The reference is held around AddPack and released right after the player has
                // taken the pack.
                aPack.AddRef();
                aCount = aPlayer.AddPack(aPack);
                aPack.ReleaseRef();
                aPlayer.Experience.AddSkillExperience(SkillType.Hunter, 1, true);
                GameForm.LogItemAdded(aPack.ItemId, aCount, true);

                // Decrease trap count.
                mTrap.Pack.Durability--;
                // Clear creature cell
                mTrap.CreatureItemId = "NULL";
            }

            // Take special item
            if (mTrap.PackId != "NULL")
            {
                string aTrapItemId = mTrap.Pack.ItemId;
                // Adds the trap's own pack to the player's inventory; a count of 0 means nothing
                // fit, and PickUp returns false without sound, flight or disposal.
                aCount = aPlayer.AddPack(mTrap.Pack);
                if (aCount == 0)
                {
                    return false;
                }
                GameForm.LogItemAdded(aTrapItemId, aCount, true);
            }
            SoundManager.Play("item_get", false, 1f, null, true);
            // Enable item renderer
            if (mItemRenderer != null)
            {
                mItemRenderer.enabled = true;
            }
            // Disable shadow renderer
            if (mShadowRenderer != null)
            {
                mShadowRenderer.enabled = false;
            }
            if (!IsFly)
            {
                StartCoroutine(Fly());
            }
            // The Trap leaves its parent collection and is disposed, but the GameObject stays
            // until Fly destroys it.
            mTrap.Parent.Remove(mTrap);
            mTrap.Dispose();
            return true;
        }

        private IEnumerator Fly()
        {
            // Without a player the object is destroyed at once, with no flight.
            var aPlayer = mGameSession != null ? mGameSession.Actors.Player : null;
            if (aPlayer == null)
            {
                Destroy(gameObject);
                yield break;
            }

            IsFly = true;
            float aTime = 0.0f;
            Vector3 aStartPosition = transform.position;
            yield return new WaitForSeconds(0.06f);
            while (aTime < 1.0f)
            {
                // Time grows by six times the frame time, so the flight lasts about a sixth of a
                // second. At 60 fps, for example, each frame adds about 0.1, so it takes about ten
                // frames.
                aTime += Time.deltaTime * 6;
                // The target is read again every frame, so the sprite follows a moving player to a
                // point 2 units above them.
                var aTargetPosition = aPlayer.GameObject.transform.position;
                var aEndPosition = new Vector3(aTargetPosition.x, aTargetPosition.y + 2.0f, 0.0f);
                transform.position = Vector3.Lerp(aStartPosition, aEndPosition, aTime);
                yield return new WaitForEndOfFrame();
            }

            Destroy(gameObject);
        }

        public void ShowCreature()
        {
            // Looks for a child named after CreatureItemId. When no child matches, such as for
            // "NULL", nothing changes.
            var anRoot = gameObject.FindRecursive(this.Trap.CreatureItemId, false);
            if (anRoot != null)
            {
                anRoot.SetActive(true);
            }
        }

        public void HideCreature()
        {
            var anRoot = gameObject.FindRecursive(this.Trap.CreatureItemId, false);
            if (anRoot != null)
            {
                anRoot.SetActive(false);
            }
        }

        protected bool CheckChance()
        {
            // Range(0, 100) on ints returns 0 to 99, and the test uses <=. With Probability 30,
            // for example, 31 of the 100 values pass; Probability 0 still passes 1 time in 100,
            // and 99 or more always passes.
            return UnityEngine.Random.Range(0, 100) <= mTrap.Probability;
        }
    }
}

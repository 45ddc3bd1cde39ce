/*
 * Drives the in-game hint popups that float over nearby targets: pickups, usable objects, things
 * to mine or fell, and attack, defence and weapon-change prompts. Update feeds a TimeQuant with a
 * period of 1, and each quant invalidates state so that OnUpdateState re-queries the player
 * controller for the nearest tagged targets. Each FloatPopUp owns one UI object and at most one
 * coroutine, run on a MonoBehaviour it captures, which fades the image in, keeps it over its
 * target while the target stays valid, then fades it out. A settings stream switches the whole
 * view on or off and resets every popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Engine;
using Engine.Common;
using Engine.Components;
using Engine.Components.Extenstions;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna;
using Quavetro.Game.Inventories;
using Quavetro.Game.Loots;
using Quavetro.Game.Packs;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Traps;
using Quavetro.Game.Utils;
using Rewired;
using Player = Quavetro.Game.Players.Player;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Game
{
    public partial class ControlsHelperView : StateComponent
    {
        /// <summary>
        /// Each popup's timings and flags are set per instance in the inspector; the static prompts
        /// (attack, defence, change) go through Active, and the floating ones go through
        /// TryShowPopup.
        /// </summary>
        [SerializeField]
        private FloatPopUp attackPopup;
        [SerializeField]
        private FloatPopUp defencePopup;
        [SerializeField]
        private FloatPopUp changePopup;
        [SerializeField]
        private FloatPopUp floatingMake;
        [SerializeField]
        private FloatPopUp floatingPickUp;
        [SerializeField]
        private FloatPopUp floatingUse;

        protected GameSettings gameSetting;

        private Player player;
        public Player Player
        {
            get { return player; }
            set
            {
                // Only a real change of player triggers a state refresh; assigning the same player
                // again does nothing.
                if (player != value)
                {
                    player = value;
                    InvalidateState();
                }
            }
        }

        protected readonly TimeQuant timeQuant = new TimeQuant();

        /// <summary>
        /// One hint image plus the state of its current show/hide run; LastTarget doubles as the
        /// "already showing for this object" marker that TryShowPopup compares against.
        /// </summary>
        [Serializable]
        public class FloatPopUp
        {
            public GameObject Go;

            public GameObject LastTarget;
            public Coroutine Coroutine;

            /// <summary>
            /// Set by TryShowPopup or Active before any coroutine starts, and reused by Reset to
            /// stop that coroutine.
            /// </summary>
            private MonoBehaviour parent;
            public float fadeInTime = 0.8f;
            public float fadeOutTime = 0.5f;
            public float staticDelay = 1f;
            public bool needFollow = false;
            public bool useOffsetCollider = false;
            public bool UseBurnShader = false;
            private bool IsEnabled;

            public void Reset()
            {
                // Burn must be stopped before LastTarget is cleared, because StopTargetBurn finds
                // the element through LastTarget.
                StopTargetBurn();
                Go.SetActive(false);
                LastTarget = null;
                IsEnabled = false;

                if (Coroutine != null)
                {
                    parent.StopCoroutine(Coroutine);
                    Coroutine = null;
                }
            }

            public bool TryShowPopup(GameObject go, Tuple<GameObject, float> nearTarget, GameObject player, Vector3? offset = null, Func<GameObject, bool> fnCheck = null)
            {
                // A new show starts only when the nearest target differs from LastTarget, so
                // calling this every quant for the same object leaves the running coroutine alone;
                // the completion callback clears LastTarget so the same object can be shown again
                // after the popup finishes.
                if (nearTarget != null && nearTarget.Item1 != null && nearTarget.Item1 != LastTarget)
                {
                    parent = go.GetComponent<MonoBehaviour>();
                    Go.SetActive(false);
                    if (Coroutine != null)
                    {
                        // Stops the old target's burn while LastTarget still points at it, before
                        // it is replaced below.
                        StopTargetBurn();
                        parent.StopCoroutine(Coroutine);
                    }
                    LastTarget = nearTarget.Item1;
                    // A child whose name starts with "ChopEffectPoint" shifts the popup: its local
                    // position is added unchanged, e.g. offset (0,1,0) plus child local (0.5,0,0)
                    // gives (0.5,1,0); with no offset given, the child's position alone is used.
                    if (useOffsetCollider)
                    {
                        Transform chopTransform = null;
                        foreach (Transform child in LastTarget.transform)
                        {
                            if (child.name.StartsWith("ChopEffectPoint"))
                            {
                                chopTransform = child;
                                break;
                            }
                        }
                        if (chopTransform)
                            offset = (offset == null ? chopTransform.localPosition :  offset.Value + chopTransform.localPosition);
                    }
                    
                    // Item2 of the nearest-target tuple becomes the horizontal distance limit that
                    // ends the follow phase.
                    Coroutine = parent.StartCoroutine(ShowHideInPosition(Go, player, nearTarget.Item1, nearTarget.Item2, needFollow, () => { LastTarget = null;}, fnCheck, offset, fadeInTime, fadeOutTime, staticDelay,UseBurnShader));
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only popups flagged with UseBurnShader touch the target's ActiveElement.
            /// </summary>
            private void StopTargetBurn()
            {
                if (!UseBurnShader || LastTarget == null) return;
                var activeElement = LastTarget.GetComponentInHeirarchy<ActiveElement>();
                if (activeElement != null)
                    activeElement.StopBurn();
            }

            public void Active(bool status = true)
            {
                // Repeated calls with the same status are ignored, so the fade is not restarted
                // every quant while a prompt stays on or off.
                if (IsEnabled == status) return;

                IsEnabled = status;

                // Static popups run their coroutine on the MonoBehaviour of the UI object's
                // parent, not on the caller.
                parent = Go.transform.parent.GetComponent<MonoBehaviour>();
                if (Coroutine != null)
                    parent.StopCoroutine(Coroutine);

                if (status)
                {
                    Coroutine = parent.StartCoroutine(ShowStaticPopup(Go, () => { LastTarget = null; }, fadeInTime));
                }
                else
                {
                    Coroutine = parent.StartCoroutine(HideStaticPopup(Go, () => { LastTarget = null; }, fadeOutTime, staticDelay));
                }
            }

            /// <summary>
            /// Runs four phases: fade in, follow while the target stays valid, linger for delay
            /// seconds, fade out; then it stops the burn, invokes onComplite and hides the object.
            /// Alpha goes between 0 and 0.5, e.g. fadeInTime 0.8 at time 0.4 gives Lerp(0, 0.5,
            /// 0.5) = 0.25.
            /// </summary>
            public static System.Collections.IEnumerator ShowHideInPosition(GameObject go, GameObject player, GameObject target = null, float distance = float.MaxValue, bool needFollow = false, Action onComplite = null, Func<GameObject, bool> fnCheck = null, Vector3? offset = null,
                float fadeInTime = 0.8f, float fadeOutTime = 1f, float delay = 1f, bool useBurnShader = false)
            {
                var image = go.GetComponent<Image>();
                var activeElement = target.GetComponentInHeirarchy<ActiveElement>();
                float to = 0.5f;
                float from = 0f;
                go.SetActive(true);
                // Remembered so that, once the target is gone or fails fnCheck, a following popup
                // stays at the last known spot instead of jumping.
                Vector3 lastTargetPosition = target != null ? target.transform.position : Vector3.zero;

                if (useBurnShader && activeElement != null)
                    activeElement.StartBurn();

                for (float time = 0.0f; time < fadeInTime; time += Time.deltaTime)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, @from);
                    image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(@from, to, time / fadeInTime));
                    if (target != null && needFollow && (fnCheck == null || fnCheck(target)))
                    {
                        lastTargetPosition = target != null ? target.transform.position : Vector3.zero;
                        WorldPositionToCanvas(go, target.transform.position, offset);
                    }
                    else if (needFollow)
                    {
                        WorldPositionToCanvas(go, lastTargetPosition, offset);
                    }
                    yield return new WaitForEndOfFrame();
                }

                // The visible phase lasts while the target and player both exist and fnCheck
                // passes, or until the horizontal gap exceeds distance, e.g. distance 2 with
                // target x 5 and player x 2.5 gives a gap of 2.5 and ends it; float.MaxValue
                // disables the distance test.
                while (target != null && player != null && (fnCheck == null || fnCheck(target)))
                {
                    lastTargetPosition = target.transform.position;
                    if (needFollow)
                    {
                        WorldPositionToCanvas(go, lastTargetPosition, offset);
                    }

                    if (distance < float.MaxValue)
                    {
                        if (Mathf.Abs(target.transform.position.x - player.transform.position.x) > distance)
                            break;
                    }
                    yield return new WaitForEndOfFrame();
                }

                // Counts real frame time down from delay, so the popup lingers roughly that long
                // after the target stops qualifying.
                while (delay > 0)
                {
                    if (target != null && needFollow && (fnCheck == null || fnCheck(target)))
                    {
                        lastTargetPosition = target != null ? target.transform.position : Vector3.zero;
                        WorldPositionToCanvas(go, target.transform.position, offset);
                    }
                    else if (needFollow)
                    {
                        WorldPositionToCanvas(go, lastTargetPosition, offset);
                    }
                    yield return new WaitForEndOfFrame();
                    delay -= Time.deltaTime;
                }

                for (float time = 0.0f; time < fadeOutTime; time += Time.deltaTime)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, to);
                    image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(to, @from, time / fadeOutTime));
                    if (target != null && needFollow && (fnCheck == null || fnCheck(target)))
                    {
                        lastTargetPosition = target != null ? target.transform.position : Vector3.zero;
                        WorldPositionToCanvas(go, target.transform.position, offset);
                    }
                    else if (needFollow)
                    {
                        WorldPositionToCanvas(go, lastTargetPosition, offset);
                    }
                    yield return new WaitForEndOfFrame();
                }

                if (useBurnShader && activeElement != null)
                    activeElement.StopBurn();
                onComplite?.Invoke();
                go.SetActive(false);
            }

            /// <summary>
            /// Keeps the object visible at its current alpha for delay seconds, then fades alpha
            /// from 0.5 to 0 over fadeOutTime, invokes the callback and deactivates it.
            /// </summary>
            public static System.Collections.IEnumerator HideStaticPopup(GameObject go, Action onComplite = null, float fadeOutTime = 1f, float delay = 1f)
            {
                var image = go.GetComponent<Image>();
                float to = 0.5f;
                float from = 0f;
                go.SetActive(true);
                yield return new WaitForSeconds(delay);

                for (float time = 0.0f; time < fadeOutTime; time += Time.deltaTime)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, to);
                    image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(to, from, time / fadeOutTime));
                    yield return new WaitForEndOfFrame();
                }
                onComplite?.Invoke();
                go.SetActive(false);
            }

            /// <summary>
            /// Fades alpha from 0 to 0.5 and leaves the object active; only HideStaticPopup or
            /// Reset turns it off again.
            /// </summary>
            public static System.Collections.IEnumerator ShowStaticPopup(GameObject go, Action onComplite = null, float fadeInTime = 0.8f)
            {
                var image = go.GetComponent<Image>();
                float to = 0.5f;
                float from = 0f;
                go.SetActive(true);

                for (float time = 0.0f; time < fadeInTime; time += Time.deltaTime)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, from);
                    image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(from, to, time / fadeInTime));
                    yield return new WaitForEndOfFrame();
                }
                onComplite?.Invoke();
            }

            /// <summary>
            /// Maps a world point through the main camera's viewport (0..1) onto the canvas with
            /// the centre as origin, which fits an element anchored at the canvas centre: on a
            /// 1920x1080 canvas, viewport (0.75, 0.5) gives (480, 0).
            /// </summary>
            public static void WorldPositionToCanvas(GameObject uiGameObject, Vector3 worldPosition, Vector3? offset = null)
            {
                worldPosition = offset != null ? worldPosition + offset.Value : worldPosition;

                RectTransform myRect = uiGameObject.GetComponent<RectTransform>();
                RectTransform canvasRect = myRect.parent.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                Vector2 viewportPosition = Camera.main.WorldToViewportPoint(worldPosition);
                Vector2 proportionalPosition = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
                myRect.anchoredPosition = proportionalPosition;
            }

        }

        /// <summary>
        /// Built in OnExpose; Reset walks this list, so it has to exist before Reset runs.
        /// </summary>
        public List<FloatPopUp> popUps;

        protected override void OnExpose()
        {
            // Settings are resolved first because the subscription and the initial enabled state
            // below read from them.
            DContainer.TryResolve(out gameSetting);
            base.OnExpose();
            timeQuant.Expose();
            // A period of 1 sets how often OnQuant refreshes state while Update feeds it frame
            // time.
            timeQuant.Period = 1;
            timeQuant.QuantEvent += OnQuant;
            timeQuant.Start();
            popUps = new List<FloatPopUp>() { attackPopup, defencePopup, changePopup, floatingMake, floatingPickUp, floatingUse };
            Reset();
            // Changing the hint setting toggles the component and clears every popup, so no hint
            // is left on screen when hints are switched off.
            gameSetting.OnShowHitChanged.Subscribe(value =>
            {
                enabled = value;
                Reset();
            }).AddTo(this);

            enabled = gameSetting.ShowHints;
        }

        protected override void OnDispose()
        {
            timeQuant.Dispose();
            // Writes the field directly instead of going through the Player setter, so disposal
            // does not trigger a state refresh.
            player = null;
            base.OnDispose();
        }

        protected override void Update()
        {
            base.Update();
            timeQuant.Update(Time.deltaTime);
        }

        /// <summary>
        /// Null or inactive targets pass; an active one must lie within the controller's vertical
        /// view band and be reachable within CollectRange.
        /// </summary>
        private bool CustomFindFilter(GameObject target, PlayerController controller)
        {
            if (target != null && target.activeSelf)
            {
                if (!controller.IsTargetInViewBand(target.transform.position.y, 1f, 5f)) return false;
                if (!controller.CheckTragetReachable(target, controller.CollectRange)) return false;
            }

            return true;
        }

        /// <summary>
        /// Only creatures whose behaviour type is not AGRESSIVE are rejected; anything without an
        /// HpOwner, or whose entity is not a Creature, passes.
        /// </summary>
        private bool AggressiveFilter(GameObject target)
        {
            var mono = target.GetComponentInHeirarchy<HpOwner>();
            if (mono != null)
            {
                var creature = mono.Entity as Fauna.Creature;
                if (creature != null)
                {
                    return (creature.TypeAgressive == CreatureBehaviours.AGRESSIVE);
                }
            }
            return true;
        }

        private bool RangeFilter(GameObject target, float minDistance)
        {
            return Mathf.Abs(target.transform.position.x - Player.Controller.Position.x) < minDistance;
        }

        /// <summary>
        /// Checked every frame while a pickup popup is shown: the target must stay in the view band
        /// and be either loot that has a pack and is not flying, or a trap that is not flying; null
        /// fails.
        /// </summary>
        private bool LootCheck(GameObject target, PlayerController controller)
        {
            if (target != null)
            {
                if (!controller.IsTargetInViewBand(target.transform.position.y, 1f, 5f)) return false;

                LootBehaviour loot = target.GetComponentInHeirarchy<LootBehaviour>();
                TrapBehaviour trap = target.GetComponentInHeirarchy<TrapBehaviour>();
                if (loot != null && loot.Loot?.Pack != null && !loot.IsFly ||
                    trap != null && !trap.IsFly)
                {
                    return true;
                }
            }

            return false;
        }

        protected void Reset()
        {
            foreach (var popUp in popUps)
            {
                popUp.Reset();
            }
        }

        protected override void OnUpdateState()
        {
            // A disabled view skips the refresh entirely; the settings handler has already reset
            // the popups.
            if (!enabled)
                return;

            if (Player == null || !Player.Alive)
            {
                // A missing or dead player hides every hint at once.
                Reset();
                return;
            }

            var controller = Player.Controller;
            if (controller == null)
                return;
            var interact = Player.GetBehaviour<InteractBehaviour>();
            var attack = Player.GetBehaviour<AttackBehaviour>();
            var mining = Player.GetBehaviour<MiningBehaviour>();
            var felling = Player.GetBehaviour<FellingBehaviour>();
            var collect = Player.GetBehaviour<CollectingBehaviour>();
            var pickUp = Player.GetBehaviour<PickupBehaviour>();

            // Floating popups take the nearest target from the controller along with its distance;
            // the fnCheck delegate is re-run by the coroutine each frame to decide how long the
            // popup stays up.
            floatingPickUp.TryShowPopup(gameObject,
                controller.FindNearestTargetByTagWithDistance(value => CustomFindFilter(value, controller), "pickup"),
                Player.GameObject,
                offset: floatingPickUpOffset,
                fnCheck: t => LootCheck(t, controller));

            floatingUse.TryShowPopup(gameObject,
                controller.FindNearestTargetByTagWithDistance(collect.FindFilter, "use"),
                Player.GameObject,
                offset: floatingUseOffset,
                fnCheck: collect.CheckTarget);

            // One "make" popup covers both mining and felling: a target qualifies if either
            // behaviour accepts it.
            floatingMake.TryShowPopup(gameObject,
                controller.FindNearestTargetByTagWithDistance(value => mining.FindFilter(value) || felling.FindFilter(value), "make"),
                Player.GameObject,
                offset: floatingMakeOffset,
                fnCheck: x => felling.CheckTarget(x) || mining.CheckTarget(x));

            // The attack search spans the "Pawn", "attack" and "Buildings" tags and drops
            // non-aggressive creatures, so the defence and change prompts below show only when
            // such a target is near.
            var nearestP = controller.FindNearestTargetByTagWithDistance(value => (attack.FindFilter(value) && AggressiveFilter(value)), "Pawn", "attack", "Buildings");
            attackPopup.Active(nearestP.Item1 != null);
            var currentArmorItem = Player.Armors.Storage.GetCell(7);
            var rangeWeapon = Player.Equipment.GetWeapon(EquipmentSlot.RangeWeapon);
            var meleWeapon = Player.Equipment.GetWeapon(EquipmentSlot.MeleeWeapon);

            // Defence is suggested only when armour cell 7 holds an item and the weapon slot id is
            // 0.
            defencePopup.Active(nearestP.Item1 != null &&
                                !currentArmorItem.IsEmpty &&
                                Player.Equipment.WeaponSlotId == 0);

            // The change prompt needs a ranged weapon while slot id is 0, or a melee weapon while
            // slot id is 1.
            changePopup.Active(nearestP.Item1 != null &&
                               ((rangeWeapon != null && Player.Equipment.WeaponSlotId == 0) || 
                                (meleWeapon != null && Player.Equipment.WeaponSlotId == 1)));
        }

        /// <summary>
        /// Ignores the delta; each quant just marks state dirty so OnUpdateState runs again.
        /// </summary>
        private void OnQuant(float theDelta)
        {
            InvalidateState();
        }

    }
}

/*
 * A storage view bound to an actor's equipment storage. It also shows one armor cell, which of two
 * attack-weapon views is active, and fade states for two tool slots. Setting Actor unhooks the old
 * actor's equipment events and storages, hooks the new actor's, and marks the state dirty.
 * OnUpdateState then rebinds the armor cell and refreshes the indicators. Both the weapon add and
 * remove events call OnChangeWeapon, which refreshes only the weapon and tool indicators.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Storages;
using Engine.Attributes;
using UnityEngine;
using Cell = Quavetro.Game.Storages.Cell;
using Weapon = Quavetro.Game.Settings.Weapon;

namespace Quavetro.Game.UI.Game {
    public class HotPanel : StorageView {
        [SerializeField]
        [FieldName("Melee Weapon View")]
        private GameObject mMeleeWeaponView;

        [SerializeField]
        [FieldName("Ranged Weapon View")]
        private GameObject mRangedWeaponView;

        [SerializeField]
        [FieldName("Cleaver Fader")]
        private Components.ToolSlotFader mCleaverFader;

        [SerializeField]
        [FieldName("Pick Fader")]
        private Components.ToolSlotFader mPickFader;

        private Quavetro.Game.Storages.Storage mArmorStorage;

        private Actor mActor;

        public Actor Actor {
            get {
                return mActor;
            }
            set {
                // Assigning the same actor again does nothing, so handlers are never subscribed
                // twice.
                if (mActor != value) {
                    if (mActor != null) {
                        if (mActor.Equipment != null) {
                            // Clearing Storage unbinds the cells before the new actor's storage,
                            // if there is one, is assigned.
                            Storage = null;
                            mActor.Equipment.AddWeaponEvent -= OnChangeWeapon;
                            mActor.Equipment.RemoveWeaponEvent -= OnChangeWeapon;
                        }
                        if (mActor.Armors != null) {
                            mArmorStorage = null;
                        }
                    }
                    mActor = value;
                    if (mActor != null) {
                        if (mActor.Equipment != null) {
                            Storage = mActor.Equipment.Storage;
                            mActor.Equipment.AddWeaponEvent += OnChangeWeapon;
                            mActor.Equipment.RemoveWeaponEvent += OnChangeWeapon;
                        }
                        if (mActor.Armors != null) {
                            mArmorStorage = mActor.Armors.Storage;
                        }
                    }
                    mInvalidState = true;
                }
            }
        }

        protected override void OnEnable() {
            InvalidateState();
            base.OnEnable();
        }

        protected override void OnExpose() {
            base.OnExpose();
            if (mCleaverFader != null) {
                mCleaverFader.Expose();
            }
            if (mPickFader != null) {
                mPickFader.Expose();
            }
            // Clears the dirty flag after exposing; a state update then waits until something
            // invalidates it again.
            mInvalidState = false;
        }

        protected override void OnDispose() {
            // Goes through the Actor setter, which unsubscribes the equipment events and clears
            // Storage.
            Actor = null;
            mArmorStorage = null;
            if (mCleaverFader != null) {
                mCleaverFader.Dispose();
            }
            if (mPickFader != null) {
                mPickFader.Dispose();
            }
            base.OnDispose();
        }

        protected override void OnUpdateState() {
            base.OnUpdateState();
            if (mArmorStorage != null) {
                // On every state update, the cell view at index 9 is bound to armor-storage cell
                // 7. With no armor storage, that view keeps whatever cell it had.
                CellView cellView = mCells[9];
                if (cellView != null) {
                    cellView.SetCell(mArmorStorage.GetCell(7));
                }
            }
            UpdateWeaponView();
            UpdateToolsView();
        }

        public void OnChangeWeapon(Equipment theEquipment, Cell theCell, Weapon theWeapon) {
            UpdateWeaponView();
            UpdateToolsView();
        }

        private void UpdateWeaponView() {
            if (mActor != null && mActor.Equipment != null) {
                if (mMeleeWeaponView != null) {
                    // AttackWeaponSlotId 0 shows the melee view and 1 shows the ranged view; any
                    // other value hides both. With no actor or equipment, both views stay as they
                    // were.
                    mMeleeWeaponView.gameObject.SetActive(mActor.Equipment.AttackWeaponSlotId == 0);
                }
                if (mRangedWeaponView != null) {
                    mRangedWeaponView.gameObject.SetActive(mActor.Equipment.AttackWeaponSlotId == 1);
                }
            }
        }

        private void UpdateToolsView() {
            if (mActor != null && mActor.Equipment != null) {
                int num = 2;
                // The tool faders follow WeaponSlotId, not AttackWeaponSlotId: slot 2 fades the
                // cleaver in and slot 3 fades the pick in.
                bool flag = num == mActor.Equipment.WeaponSlotId;
                if (mCleaverFader != null) {
                    if (flag) {
                        mCleaverFader.FadeIn();
                    } else if (mCleaverFader.isActiveAndEnabled) {
                        mCleaverFader.FadeOut();
                    }
                }
                num = 3;
                flag = (num == mActor.Equipment.WeaponSlotId);
                if (mPickFader != null) {
                    if (flag) {
                        mPickFader.FadeIn();
                    } else if (mPickFader.isActiveAndEnabled) {
                        mPickFader.FadeOut();
                    }
                }
            }
        }
    }
}

/*
 * A health and armor bar for one HpOwner target on the game form. The static Show finds the form's
 * HealthBar through the FormManager resolved from DContainer, activates it and binds the target
 * with Set. The bar then refreshes itself from Update about ten times a second. Each refresh
 * writes the name, hp and fill ratio, shows the armor value with its image, and hides the bar once
 * the target's GameObject is gone.
 */
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Engine;
using Engine.Attributes;
using Engine.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Entity = Quavetro.Game.Rpgs.Entity;

namespace Quavetro.Game.UI {
    public class HealthBar : MonoBehaviour {
        public const float RefreshPeriod = 1f;
        public static byte FormIndex = 0;

        [SerializeField]
        [FieldName("Hp Label")]
        [FormerlySerializedAs("mHealthLabel")]
        private TextLabel mHpLabel;

        [SerializeField]
        [FieldName("Hp Image")]
        [FormerlySerializedAs("mHealthImage")]
        private Image mHpImage;

        [SerializeField]
        [FieldName("Ap Label")]
        private TextLabel mApLabel;

        [SerializeField]
        [FieldName("Ap Image")]
        private Image mApImage;

        [SerializeField]
        [FieldName("Effects")]
        private EffectPanel mEffects;

        private GameObject mHpOwnerObject;

        private HpOwner mHpOwner;

        private float mRefreshTime;

        public string HpText {
            get {
                return mHpLabel != null ? mHpLabel.Text : string.Empty;
            }
            set {
                if (mHpLabel != null) {
                    mHpLabel.Text = value;
                }
            }
        }

        public float HpRatio {
            get {
                return mHpImage != null ? mHpImage.fillAmount : 0f;
            }
            set {
                if (mHpImage != null) {
                    mHpImage.fillAmount = value;
                }
            }
        }

        public string ApText {
            get {
                return mApLabel != null ? mApLabel.Text : string.Empty;
            }
            set {
                if (mApLabel != null) {
                    mApLabel.Text = value;
                }
            }
        }

        public void Update() {
            float deltaTime = Time.deltaTime;
            mRefreshTime += deltaTime;
            // Subtracting instead of zeroing keeps the overshoot: a 0.25 s frame refreshes once
            // and leaves 0.15, so the next frame refreshes too. At most one refresh runs per
            // frame, and scaled time means no refreshes while timeScale is 0.
            if (mRefreshTime > 0.1f) {
                mRefreshTime -= 0.1f;
                UpdateState();
            }
        }

        public void Set(HpOwner theHpOwner) {
            // A null owner is ignored, so any earlier binding stays in place.
            if (theHpOwner == null) {
                return;
            }
            mHpOwner = theHpOwner;
            // The GameObject is kept on its own so UpdateState can spot a destroyed target through
            // Unity's null comparison.
            mHpOwnerObject = theHpOwner.gameObject;
            if (mEffects != null) {
                mEffects.Entity = theHpOwner.Entity;
            }
            UpdateState();
        }

        public void UpdateState() {
            // Once the target is gone the bar hides itself. UpdateHp and UpdateAp then return
            // early, so the labels keep their last values.
            if (mHpOwnerObject == null) {
                Hide(gameObject);
            }
            UpdateHp();
            UpdateAp();
        }

        public void UpdateHp() {
            if (mHpOwnerObject == null || mHpOwner == null) {
                return;
            }
            // For hp 30 of 120, the label shows the name followed by 30/120, and the fill is 30 /
            // 120 = 0.25.
            HpText = string.Format("{0} {1}/{2}", mHpOwner.Name, mHpOwner.Hp, mHpOwner.HpMax);
            HpRatio = mHpOwner.Hp / (float)mHpOwner.HpMax;
        }

        public void UpdateAp() {
            if (mHpOwnerObject == null || mHpOwner == null || mHpOwner.Entity == null) {
                return;
            }
            Entity entity = mHpOwner.Entity;
            // The armor image is shown only for values above 0, and SetActive is called only when
            // that state changes. The text is written on every refresh, 0 included.
            int intValueInRange = entity.Characteristics.GetIntValueInRange(CharacteristicType.Armor, 0);
            if (mApImage != null) {
                bool flag = intValueInRange > 0;
                if (mApImage.gameObject.activeSelf != flag) {
                    mApImage.gameObject.SetActive(flag);
                }
            }
            ApText = intValueInRange.ToString();
        }

        public static GameObject Show(HpOwner theHpOwner) {
            // Returns null at the first missing link: an invalid target, no FormManager, no
            // GameForm, or no HealthBar on it.
            if (!theHpOwner.ValidTarget) {
                return null;
            }
            FormManager formManager = DContainer.Resolve<FormManager>();
            if (formManager == null) {
                return null;
            }
            GameForm gameForm = formManager.Get<GameForm>();
            if (gameForm == null) {
                return null;
            }
            HealthBar healthBar = gameForm.HealthBar;
            if (healthBar == null) {
                return null;
            }
            healthBar.gameObject.SetActive(true);
            healthBar.Set(theHpOwner);
            return healthBar.gameObject;
        }

        public static bool Hide(GameObject theFormObject) {
            // Returns true only when it actually turned off an active object.
            if (theFormObject == null || !theFormObject.activeSelf) {
                return false;
            }
            theFormObject.SetActive(false);
            return true;
        }
    }
}

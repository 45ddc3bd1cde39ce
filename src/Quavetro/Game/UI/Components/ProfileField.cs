/*
 * Drives one profile slot. Awake finds the toggle and the named child objects, and the properties
 * read or write them, treating any missing reference as empty text or false. Created switches
 * between the create group and the destroy group. UpdateName copies the typed name onto the label
 * or falls back to a default name. Index is set from outside and feeds that default name.
 */
using Quavetro.Game.Settings;
using Engine.Components.Extenstions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Components
{
    public class ProfileField : MonoBehaviour
    {
        private GameObject mCreateGroup;
        private GameObject mDestroyGroup;
        private TMP_InputField mInputField;
        private TextMeshProUGUI mNameLabel;
        private TextMeshProUGUI mDateLabel;
        private Button mCreateButton;
        private Toggle mToogle;
        /// <summary>
        /// Stays -1 until a caller assigns Index, so an unset slot's fallback name is "Profile_-1".
        /// </summary>
        private int mIndex = -1;

        public string Name
        {
            get { return mNameLabel != null ? mNameLabel.text : string.Empty; }
            set
            {
                if (mNameLabel != null)
                {
                    mNameLabel.text = value;
                }
            }
        }

        public string InputName
        {
            get { return mInputField != null ? mInputField.text : string.Empty; }
            set
            {
                if (mInputField != null)
                {
                    mInputField.text = value;
                }
            }
        }

        public string Date
        {
            get { return mDateLabel != null ? mDateLabel.text : string.Empty; }
            set
            {
                if (mDateLabel != null)
                {
                    mDateLabel.text = value;
                }
            }
        }

        public bool Created
        {
            // True only when both groups exist, the create group is inactive and the destroy group
            // is active; any other combination reads as false.
            get { return mCreateGroup != null && mDestroyGroup != null && !mCreateGroup.activeSelf && mDestroyGroup.activeSelf; }
            set
            {
                if (mCreateGroup != null)
                {
                    mCreateGroup.SetActive(!value);
                }
                
                if (mDestroyGroup != null)
                {
                    mDestroyGroup.SetActive(value);
                }
            }
        }

        public bool Selected
        {
            get { return mToogle != null && mToogle.isOn; }
            set
            {
                if (mToogle != null)
                {
                    mToogle.isOn = value;
                }
            }
        }

        public bool CreateButtonEnable
        {
            get { return mCreateButton != null && mCreateButton.interactable; }
            set
            {
                if (mCreateButton != null)
                {
                    mCreateButton.interactable = value;
                }
            }
        }

        public int Index
        {
            set { mIndex = value; }
            get { return mIndex; }
        }

        private void Awake()
        {
            // Skips the lookups when the toggle is already resolved, so existing references are
            // not searched for again.
            if (mToogle != null)
            {
                return;
            }

            mToogle = GetComponent<Toggle>();
            mCreateGroup = gameObject.FindRecursive("Create");
            mDestroyGroup = gameObject.FindRecursive("Destroy");
            mInputField = gameObject.FindRecursive<TMP_InputField>("InputField");
            mNameLabel = gameObject.FindRecursive<TextMeshProUGUI>("Name");
            mDateLabel = gameObject.FindRecursive<TextMeshProUGUI>("Date");
            mCreateButton = gameObject.FindRecursive<Button>("CreateButton");
        }

        /// <summary>
        /// Drops the child references so that the text and Created properties return empty or false
        /// afterward.
        /// </summary>
        private void OnDestroy()
        {
            mCreateGroup = null;
            mDestroyGroup = null;
            mInputField = null;
            mNameLabel = null;
            mDateLabel = null;
        }

        public void UpdateName()
        {
            // A non-empty typed name always replaces the label; an empty input leaves an existing
            // non-empty label unchanged.
            if (!string.IsNullOrEmpty(mInputField.text))
            {
                mNameLabel.text = mInputField.text;
            }
            else if (string.IsNullOrEmpty(mNameLabel.text))
            {
                var placeHolder = mInputField != null && mInputField.placeholder != null ? mInputField.placeholder.GetComponent<TextMeshProUGUI>() : null;
                // Example: with an empty input, an empty label, no placeholder text component and
                // Index 3, the label becomes "Profile_3"; when a placeholder is present, its text
                // is used instead.
                mNameLabel.text = placeHolder != null ? placeHolder.text : "Profile_" + mIndex;
            }
        }
    }
}

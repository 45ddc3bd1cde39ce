/*
 * Drives a profile-slot picker. When exposed, it collects the ProfileField children named by
 * index, and on activation it fills each slot from the ProfileManager. It tracks which slot is
 * selected, and selecting one enables the start button. Start, from the button or from input,
 * first creates a profile when the chosen slot is empty, then sets Result to true and closes the
 * form. Deleting goes through a yes/no dialog and then redraws that slot. Every manager call
 * passes ProfileGroupType, so its value decides which group of profiles the slots show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Engine.Audio;
using Quavetro.Game.UI.Components;
using Quavetro.Game.Profiles;
using DG.Tweening;
using Rewired;

namespace Quavetro.Game.UI.Forms
{
    public class ProfilesForm : Engine.UI.Forms.Form
    {
        public const string PrefabName = "Profiles";
        /// <summary>
        /// Format pattern for child object names; OnExpose fills {0} with 0, 1, 2 and so on to find
        /// the slots.
        /// </summary>
        public const string ProfileFieldName = "Profile{0}";
        /// <summary>
        /// Upper bound on a typed profile name; ProfileNameChanged trims any input beyond this
        /// length.
        /// </summary>
        public const int ProfileNameLengthMax = 10;

        [SerializeField, FieldName("Start button")]
        private Button mStartButton;

        /// <summary>
        /// -1 means no slot is selected yet; PressStart and the Start input do nothing until
        /// ProfileSelectionChanged stores a real index.
        /// </summary>
        private int mSelectedIndex = -1;
        private readonly List<ProfileField> mProfileFields = new List<ProfileField>();
        /// <summary>
        /// Set to true only in PressStart, just before the form closes; callers read it through
        /// Result after deactivation.
        /// </summary>
        private bool mResult;
        private ProfileGroup.GroupType mProfileGroupType;
        private ProfileManager mProfileManager;

        public ProfileGroup.GroupType ProfileGroupType { get { return mProfileGroupType; } set { mProfileGroupType = value; } }

        public int SelecteIndex { get { return mSelectedIndex; } }
        public bool Result { get { return mResult; } }

        protected override void OnExpose()
        {
            base.OnExpose();
            Competing = true;
            int aProfileIndex = 0;
            // Looks up Profile0, Profile1 and so on until a name is missing. For example, with
            // Profile0 and Profile1 present and Profile2 absent, two fields with indices 0 and 1
            // are collected, and a Profile3 would be ignored.
            Transform aProfileTransform = transform.Find(string.Format(ProfileFieldName, aProfileIndex++));
            while (aProfileTransform != null)
            {
                GameObject aProfileFieldObject = aProfileTransform.gameObject;
                var aField = aProfileFieldObject.GetComponent<ProfileField>();
                // aProfileIndex was already post-incremented inside the Find call, so subtracting
                // one gives this child's number.
                aField.Index = aProfileIndex - 1;
                mProfileFields.Add(aField);
                aProfileTransform = transform.Find(string.Format(ProfileFieldName, aProfileIndex++));
            }
            // The manager is kept only while exposed; OnDispose nulls it, and UpdateProfiles then
            // returns without doing anything.
            mProfileManager = Engine.DContainer.Resolve<ProfileManager>();
            FormInputAction.AddAction(gameObject, (int)GRInputAction.Destroy, OnInput, false, true, 0.3f);
            FormInputAction.AddAction(gameObject, (int)GRInputAction.Start, OnInput, false, true, 0.3f);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            mProfileFields.Clear();
            mProfileManager = null;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Start stays disabled until a slot is selected through ProfileSelectionChanged.
            if (mStartButton != null)
                mStartButton.interactable = false;
            UpdateProfiles();
        }

        public void UpdateProfiles()
        {
            if (mProfileManager == null)
                return;
            // Reloads the stored profiles before the slots are refreshed, so each activation shows
            // current data.
            mProfileManager.Load();
            for (int aProfileFieldIndex = 0, aProfileFieldCount = mProfileFields.Count; aProfileFieldIndex < aProfileFieldCount; aProfileFieldIndex++)
                UpdateProfile(aProfileFieldIndex);
        }

        public ProfileField GetProfileField(int theIndex)
        {
            // Also rejects -1, so callers can pass mSelectedIndex before anything is selected.
            if (theIndex < 0 || theIndex >= mProfileFields.Count)
                return null;
            return mProfileFields[theIndex];
        }

        public void UpdateProfile(int theIndex)
        {
            ProfileField aField = GetProfileField(theIndex);
            if (aField == null)
                return;
            Profile aProfile = mProfileManager.GetProfile(ProfileGroupType, theIndex);
            // When the manager has no profile at this index, only the name and date text are
            // blanked; Created keeps its previous value.
            if (aProfile == null)
            {
                aField.Name = string.Empty;
                aField.Date = string.Empty;
                return;
            }
            aField.Created = aProfile.IsCreated;
            aField.Name = aProfile.Name;
            // hh is the 12-hour clock, so 14:05 on 3 March shows as "02:05 03.03".
            aField.Date = aProfile.DateTime.ToString("hh:mm dd.MM");
            aField.Index = theIndex;
        }

        public void PressStart()
        {
            if (mSelectedIndex < 0)
                return;
            // mSelectedIndex came from a field's Index, which matches that field's position in
            // mProfileFields as assigned in OnExpose.
            ProfileField aField = mProfileFields[mSelectedIndex];
            // An empty slot gets a profile made from its typed name before the form reports its
            // result.
            if (!aField.Created)
                PressCreateProfile(aField);
            mResult = true;
            DeactivateSelf();
        }

        private void OnInput(int action, GameObject selectedObject)
        {
            if (action == (int)GRInputAction.Destroy)
            {
                // With nothing selected, GetProfileField(-1) returns null and the Destroy input is
                // ignored.
                ProfileField aField = GetProfileField(mSelectedIndex);
                if (aField != null)
                    PressDestroyProfile(aField);
            }
            else if (action == (int)GRInputAction.Start && mSelectedIndex != -1)
            {
                PressStart();
            }
        }

        public void PressCreateProfile(ProfileField theFieldObject)
        {
            theFieldObject.UpdateName();
            // On success, the slot is redrawn from the manager and marked selected.
            if (CreateProfile(theFieldObject.Index, theFieldObject.Name))
            {                
                UpdateProfile(theFieldObject.Index);
                theFieldObject.Selected = true;
            }
        }

        public void PressDestroyProfile(ProfileField theFieldObject)
        {
            // Deletion runs inside the dialog callback, and only when the closed form is a
            // YesNoDialog whose Result is true; cancelling leaves both the profile and the field
            // untouched.
            YesNoDialog.ShowTextId("REQ_DEL_PROFILE", delegate(Form theForm)
            {
                YesNoDialog aDialog = theForm as YesNoDialog;
                if (aDialog != null && aDialog.Result)
                {
                    if (DestroyProfile(theFieldObject.Index))
                    {
                        // The typed name is cleared along with the stored profile, so the emptied
                        // slot shows no leftover text.
                        theFieldObject.InputName = string.Empty;                        
                        UpdateProfile(theFieldObject.Index);
                    }
                }
            });
        }

        public void ProfileNameChanged(ProfileField theFieldObject)
        {
            string aName = theFieldObject.InputName;
            // For example, "ABCDEFGHIJKL" (12 characters) becomes "ABCDEFGHIJ".
            if (aName.Length > ProfileNameLengthMax)
                aName = aName.Substring(0, ProfileNameLengthMax);
            theFieldObject.InputName = aName;            
        }

        public void ProfileSelectionChanged(ProfileField theFieldObject)
        {
            // A deselect leaves mSelectedIndex and the start button as they are; only the field's
            // create button follows the selection.
            if (theFieldObject.Selected)
            {
                mSelectedIndex = theFieldObject.Index;
                if (mStartButton != null)
                    mStartButton.interactable = true;
            }
            theFieldObject.CreateButtonEnable = theFieldObject.Selected;
        }

        public bool CreateProfile(int theIndex, string theName)
        {
            // Creation is refused when GetProfile returns null for the slot, so the manager must
            // already hold an entry at that index.
            Profile aProfile = mProfileManager.GetProfile(ProfileGroupType, theIndex);
            if (aProfile == null) return false;
            return mProfileManager.CreateProfile(ProfileGroupType, theIndex, theName);
        }

        private bool DestroyProfile(int theIndex)
        {
            return mProfileManager.DestroyProfile(ProfileGroupType, theIndex);
        }
    }
}

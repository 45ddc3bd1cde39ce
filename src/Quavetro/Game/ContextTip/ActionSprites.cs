/*
 * Asset that maps a Rewired joystick and a button id to a sprite name string. ActionSprites picks
 * one ControllerSprites entry for the joystick, by hardware GUID, by Unity joystick name, or
 * through the entry whose Guid is DEFAULT_GUID, and that entry looks up the button. Both levels
 * build their dictionaries lazily on first use and keep them, so later changes to the arrays are
 * not seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine.Attributes;
using Rewired;

namespace Quavetro.Game.ContextTip
{
    [CreateAssetMenu(fileName = "ActionSprites", menuName = "Components/Rewired/ActionSprites")]
    public class ActionSprites : ScriptableObject
    {
        private const string DEFAULT_GUID = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";

        [SerializeField]
        private ControllerSprites[] mControllers;

        /// <summary>
        /// Built once from mControllers; keys are each controller's Guid and each of its system
        /// names.
        /// </summary>
        private Dictionary<string, ControllerSprites> mControllerIndex;

        /// <summary>
        /// Returns null when no controller entry matches, including the fallback; a matched entry
        /// may still return null for an unknown button.
        /// </summary>
        public string GetActionSprite(string buttonId, Rewired.Joystick controller)
        {
            if (mControllerIndex == null)
                InitControllerIndex();

            var joystick = FindJoystick(controller);
            if (joystick != null)
                return joystick.GetActionSprite(buttonId);

            return null;
        }

        private void InitControllerIndex()
        {
            mControllerIndex = new Dictionary<string, ControllerSprites>();
            foreach (var joystick in mControllers)
            {
                // Dictionary.Add throws on a duplicate key, so Guids and system names must be
                // unique across every controller entry.
                mControllerIndex.Add(joystick.Guid, joystick);
                var systemNames = joystick.SystemNames;
                foreach (var name in systemNames)
                    mControllerIndex.Add(name, joystick);
            }
        }

        private ControllerSprites FindJoystick(Rewired.Joystick controller)
        {
            ControllerSprites theController;

            // A joystick whose hardware GUID equals DEFAULT_GUID is matched by the name Unity
            // reports for it instead of by GUID.
            if (controller.hardwareTypeGuid.ToString() != DEFAULT_GUID)
            {
                if (mControllerIndex.TryGetValue(controller.hardwareTypeGuid.ToString(), out theController))
                    return theController;
            }
            else
            {
                // unityId is taken as 1-based: unityId 2 reads joystickNames[1], and 0 or less
                // reads index 0; an index past the array's end skips to the fallback.
                int index = controller.unityId > 0 ? controller.unityId - 1 : 0;
                var joystickNames = UnityEngine.Input.GetJoystickNames();
                if (joystickNames.Length > index)
                {
                    if (mControllerIndex.TryGetValue(joystickNames[index], out theController))
                        return theController;
                }
            }

            // Default config
            if (mControllerIndex.TryGetValue(DEFAULT_GUID, out theController))
                return theController;

            return null;
        }
    }

    [Serializable]
    public class ControllerSprites
    {
        [SerializeField]
        private string mName;
        public string Name
        {
            get { return mName; }
        }

        [SerializeField]
        private string mGuid;
        public string Guid
        {
            get { return mGuid; }
        }

        [SerializeField]
        private string[] mSystemNames;
        public string[] SystemNames
        {
            get { return mSystemNames; }
        }

        [SerializeField]
        private ActionSprite[] mSprites;

        private Dictionary<string, string> mSpriteIndex;

        /// <summary>
        /// A button id with no entry is logged and yields null.
        /// </summary>
        public string GetActionSprite(string buttonId)
        {
            if (mSpriteIndex == null)
                InitSpriteIndex();
            
            string theSprite;
            if (mSpriteIndex.TryGetValue(buttonId, out theSprite))
                return theSprite;

            Debug.Log("Action sprite not found : \"" + buttonId + "\"");
            return null;
        }

        private void InitSpriteIndex()
        {
            mSpriteIndex = new Dictionary<string, string>();
            // Duplicate button ids make Add throw while the index is built.
            foreach (var actionSprite in mSprites)
                mSpriteIndex.Add(actionSprite.Button, actionSprite.Sprite);
        }
    }

    [Serializable]
    public class ActionSprite
    {
        [SerializeField]
        private string mButton;
        public string Button
        {
            get { return mButton; }
        }

        [SerializeField]
        private string mSprite;
        public string Sprite
        {
            get { return mSprite; }
        }
    }
}

/*
 * Holds one control entry's two labels with its map and action ids; StartInput logs the ids and
 * sends an OnStartInput message carrying this field to its own and ancestor components.
 */
using Rewired;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI.Forms
{
    public class ControlField : MonoBehaviour
    {
        public TextMeshProUGUI actionLabel;
        public TextMeshProUGUI mappingLabel;

        public int MapID
        {
            get; set;
        }

        public int ActionID
        {
            get; set;
        }

        public void StartInput()
        {
            Debug.Log("StartInput " + MapID + " " + ActionID);
            SendMessageUpwards("OnStartInput", this);
        }
    }
}

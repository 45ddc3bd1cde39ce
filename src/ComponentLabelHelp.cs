/*
 * Prefixes the first child TextMeshPro label's text once, at Start, with the string
 * ContextTips.SetupActionGlyph returns for the configured action id and size 24.
 */
using TMPro;
using UnityEngine;
using Rewired;

using static Quavetro.Game.Kernel;

public class ComponentLabelHelp : MonoBehaviour {
    [ActionIdProperty(typeof(RewiredActions))]
    public int rewiredButtonID;

    private TextMeshProUGUI label;

    private void Start() {
        this.label = this.GetComponentInChildren<TextMeshProUGUI>();
        string actionGlyph = ContextTips.SetupActionGlyph(rewiredButtonID, 24);
        this.label.text = actionGlyph + this.label.text;
    }
}

/*
 * Base for hint bars that follow the EventSystem selection. Update asks the subclass for context
 * only when a different, non-null object becomes selected. The subclass fills actionTips and calls
 * GenerateTip, which writes a button glyph and a localization key for each entry into labelTips.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using static Quavetro.Game.Kernel;
using TMPro;
using UnityEngine.EventSystems;
using Engine.UI;

public abstract class BaseActionTip : MonoBehaviour
{
    [SerializeField]
    private TextLabel labelTips;

    private GameObject currentObj;
    private readonly StringBuilder stringbuilder = new StringBuilder(300);

    protected abstract void GetContext(GameObject arg);
    
    protected List<ActionTip> actionTips = new List<ActionTip>();
    
    protected virtual void Update()
    {
        if (!UpdateComponents())
        {
            return;
        }
        GetContext(currentObj);
    }

    private bool UpdateComponents()
    {
        // A null selection is ignored and currentObj keeps the old object, so selecting that same
        // object again does not trigger GetContext.
        if (currentObj == EventSystem.current.currentSelectedGameObject ||
            EventSystem.current.currentSelectedGameObject == null)
        {
            return false;
        }

        currentObj = EventSystem.current.currentSelectedGameObject;
        return true;
    }

    protected void GenerateTip()
    {
        // Setting the length to zero clears the builder but keeps its buffer between calls.
        stringbuilder.Length = 0;
        for (var i = 0; i < actionTips.Count; i++)
        {
            var tip = actionTips[i];
            var strImage = ContextTips.SetupActionGlyph(tip.idRewiredButton, 24);
            // Each entry is followed by two spaces. Two tips give "glyphA{TAKE}
            // glyphB{ButtonClose}  ", including the trailing spaces.
            stringbuilder.Append(strImage).Append(tip.idLocalization).Append("  ");
        }

        labelTips.Text = stringbuilder.ToString();
    }

    public struct ActionTip
    {
        public int idRewiredButton;
        public string idLocalization;

        public ActionTip(int idRewiredButton, string idLocalization)
        {
            this.idLocalization = idLocalization;
            this.idRewiredButton = idRewiredButton;
        }
    }
}

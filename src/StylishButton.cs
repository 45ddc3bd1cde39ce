/*
 * Applies an assigned ButtonStyle to the Button and Image on the same object when it wakes, and
 * again on demand from the editor context menu. Each part is skipped when the style or that
 * component is missing.
 */
using Engine.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class StylishButton : MonoBehaviour
{
    [FieldName("Style")]
    [FormerlySerializedAs("style")][SerializeField]
    private ButtonStyle mStyle;

    private void Awake()
    {
        UpdateStyle();
    }

    [ContextMenu("Update Style")]
    private void UpdateStyle()
    {
        var button = GetComponent<Button>();
        if (button != null && mStyle != null)
        {
            var colorBlock = button.colors;
            colorBlock.colorMultiplier = mStyle.colorMultiplier;
            colorBlock.fadeDuration = mStyle.durationFade;
            colorBlock.normalColor = mStyle.colorNormal;
            colorBlock.highlightedColor = mStyle.colorHighlighted;
            // Unlike ButtonStyle.Setup, the disabled tint comes from the style, and the text,
            // image type and alpha are left unchanged.
            colorBlock.disabledColor = mStyle.colorButtonDisabled;
            colorBlock.pressedColor = mStyle.colorPressed;
            button.colors = colorBlock;
        }

        var icon = GetComponent<Image>();
        if (icon != null && mStyle != null)
        {
            icon.sprite = mStyle.spriteButton;
            icon.color = mStyle.colorButton;
        }
    }
}

/*
 * Applies a stored button look to a Button passed as a plain object. It sets the color block, the
 * Image sprite and tint, the text color and the CanvasGroup alpha, using the button's interactable
 * state at the time of the call.
 */
using Engine.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StyleButton",menuName = "Components/Styles/Button")]
public class ButtonStyle : Style
{
    public Sprite spriteButton;
    public Color colorButton;
    public Color colorButtonDisabled;
    public Color colorNormal;
    public Color colorHighlighted;
    public Color colorPressed;
    public float colorMultiplier;
    public float durationFade;

    public override void Setup(object obj)
    {
        var button = obj as Button;
        // ColorBlock is a struct, so the copy is edited and then assigned back to the button
        // below.
        var colorBlock = button.colors;
        colorBlock.colorMultiplier = colorMultiplier;
        colorBlock.fadeDuration = durationFade;
        colorBlock.normalColor = colorNormal;
        colorBlock.highlightedColor = colorHighlighted;
        colorBlock.disabledColor = Color.gray;
        colorBlock.pressedColor = colorPressed;
        button.colors = colorBlock;

        var icon = button.GetComponent<Image>();
        var group = button.GetComponent<CanvasGroup>();

        button.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;

        icon.sprite = spriteButton;
        // A non-interactable button gets colorButtonDisabled here and half alpha below, while the
        // disabled tint in its color block stays fixed gray.
        icon.color = button.interactable ? colorButton : colorButtonDisabled;
        icon.type = Image.Type.Sliced;

        group.alpha = button.interactable ? 1.0f : 0.5f;
    }
}

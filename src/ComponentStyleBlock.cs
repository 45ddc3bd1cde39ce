/*
 * Tints this object's Image with the assigned button style's base color once, when the object
 * wakes.
 */
using Engine.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ComponentStyleBlock : MonoBehaviour
{
    public ButtonStyle style;

    private void Awake()
    {
        GetComponent<Image>().color = style.colorButton;
    }
}

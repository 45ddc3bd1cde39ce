/*
 * Sets a skill decoration's Image sprite by taking the entry of sprites at the component's index,
 * so that index must lie within the array.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Hero;
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "StyleSkill", menuName = "Components/Styles/Skill")]
public class StyleSkillUI : Style
{
    public Sprite[] sprites;
    public Color colorActive;
    public Color colorInactive;

    public override void Setup(object obj)
    {
        var component = obj as ComponentDecorateSkill;
        var image = component.GetComponent<UnityEngine.UI.Image>();
        
        image.sprite = sprites[component.index];
    }
}

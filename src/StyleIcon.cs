/*
 * Data-only asset that pairs an icon sprite with a text label.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StyleIcon", menuName = "Components/Styles/Icon")]
public class StyleIcon: ScriptableObject
{
    public Sprite iconSprite;
    public string iconLabel;
}

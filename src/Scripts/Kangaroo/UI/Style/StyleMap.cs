using Quavetro.Game.Settings;
using Quavetro.Game.UI.Map;
using UnityEngine;

[CreateAssetMenu(fileName = "StyleMap", menuName = "Components/Styles/Map")]
public class StyleMap : ScriptableObject
{
    public StyleIcon sackNavigation;
}

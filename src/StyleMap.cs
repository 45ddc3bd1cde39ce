/*
 * Asset holding the sack navigation icon style for the map.
 */
using Quavetro.Game.Settings;
using UnityEngine;

[CreateAssetMenu(fileName = "StyleMap", menuName = "Components/Styles/Map")]
public class StyleMap : ScriptableObject
{
    public StyleIcon sackNavigation;
}

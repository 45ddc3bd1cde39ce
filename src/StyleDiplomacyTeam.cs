/*
 * Asset holding team avatar textures, active and inactive land banner sprites, and team colours,
 * created from the Components/Styles/DiplomacyTeam menu.
 */
using Quavetro.Game.Players;
using UnityEngine;

[CreateAssetMenu(fileName = "StyleDiplomacyTeam", menuName = "Components/Styles/DiplomacyTeam")]
public class StyleDiplomacyTeam : ScriptableObject
{
    public Texture[] texturesAvatars;
    public Sprite[] spritesLandBanners;
    public Sprite[] spritesLandBannersInactive;
    public Color[] colorTeam;
}

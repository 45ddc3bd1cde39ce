/*
 * Provides a string-to-Sprite dictionary as a concrete serializable type.
 */
namespace Quavetro.Game.UI.DungeonMap
{
    using Engine.Collections;
    using UnityEngine;

    [System.Serializable]
    public class StringSpriteDictionary : SerializableDictionary<string, Sprite>
    {
    }
}

/*
 * Base asset for styles; each subclass casts Setup's object argument to its own component.
 */
using UnityEngine;

[System.Serializable]
public abstract class Style : ScriptableObject
{
    public abstract void Setup(object obj);
}

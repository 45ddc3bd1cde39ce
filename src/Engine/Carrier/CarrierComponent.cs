/*
 * Unity component that exposes a sprite renderer and a TextMeshPro label as public fields.
 */
using UnityEngine;
using TMPro;

namespace Engine.Carrier
{
    public class CarrierComponent : MonoBehaviour
    {
        public SpriteRenderer SpriteRenderer;
        public TextMeshPro Label;
    }
}

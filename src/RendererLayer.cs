/*
 * Declares a component class whose body is empty.
 */
using UnityEngine;

public class RendererLayer : MonoBehaviour
{
}

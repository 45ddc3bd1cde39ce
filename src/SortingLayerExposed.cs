/*
 * Declares an empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Quavetro.Game.Base;
using Engine.Input;
using Quavetro.Game;
using Quavetro.Game.Configs;
using Quavetro.Game.Items;

public class SortingLayerExposed : MonoBehaviour
{
}

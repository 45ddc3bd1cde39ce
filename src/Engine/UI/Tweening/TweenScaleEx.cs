/*
 * Exposes TweenScale under its own Add Component menu entry, adding no behavior of its own.
 */
using UnityEngine;
using Engine.UI.Tweening;

namespace Engine.UI.Tweening
{
	[AddComponentMenu("UI/Tween/Tween Scale Ex")]
	public class TweenScaleEx : TweenScale
	{
	}
}

// Stand-in for the Colorful FX camera post-effects (a Unity asset): the values are kept, nothing is drawn.
using UnityEngine;

namespace Colorful
{
	public class FastVignette : MonoBehaviour
	{
		public float Darkness;
	}

	public class ShadowsMidtonesHighlights : MonoBehaviour
	{
		public Color Shadows;
		public Color Midtones;
		public Color Highlights;
	}
}

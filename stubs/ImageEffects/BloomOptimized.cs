// Stand-in for Unity's Standard Assets image effects: the component is kept, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
	}
}

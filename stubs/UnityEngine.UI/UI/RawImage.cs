// Stand-in for UnityEngine.UI.RawImage (Unity UI): shows a texture through its material.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
	}
}

// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): a drawable UI element with a color and a material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private Color mColor = new Color(1f, 1f, 1f, 1f);
		private Material mMaterial;

		public virtual Color color
		{
			get { return mColor; }
			set { mColor = value; }
		}

		public virtual Material material
		{
			get { return mMaterial; }
			set { mMaterial = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}

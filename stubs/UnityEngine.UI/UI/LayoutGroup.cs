// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup (Unity UI): lay out the child rectangles.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		private Vector2 mCellSize = new Vector2(100f, 100f);

		public Vector2 cellSize
		{
			get { return mCellSize; }
			set { mCellSize = value; }
		}
	}
}

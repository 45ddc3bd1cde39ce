using UnityEngine;

namespace Engine.Geom2d.Extensions
{
	//================================================================================
	public static class RectEx
	{
		public static Rect Zero
		{
			get { return new Rect(0.0f, 0.0f, 0.0f, 0.0f); }
		}

		// Наименьший прямоугольник, содержащий theRect и точку thePoint
		public static Rect Union(this Rect theRect, Vector2 thePoint)
		{
			return Rect.MinMaxRect(
				Mathf.Min(theRect.xMin, thePoint.x),
				Mathf.Min(theRect.yMin, thePoint.y),
				Mathf.Max(theRect.xMax, thePoint.x),
				Mathf.Max(theRect.yMax, thePoint.y));
		}
	}
	//================================================================================
}

using System;
using UnityEngine;

namespace Engine.Geom2d
{
	//================================================================================
	// Целочисленный 2D вектор (клетки, тайлы, пиксели)
	[Serializable]
	public struct Vector2i : IEquatable<Vector2i>
	{
		public static readonly Vector2i Zero = new Vector2i(0, 0);
		public static readonly Vector2i Up = new Vector2i(0, 1);

		public int x;
		public int y;

		//-------------------------------------------------
		public Vector2i(int theX, int theY)
		{
			x = theX;
			y = theY;
		}

		//-------------------------------------------------
		public static Vector2i operator +(Vector2i theFirst, Vector2i theSecond)
		{
			return new Vector2i(theFirst.x + theSecond.x, theFirst.y + theSecond.y);
		}

		public static Vector2i operator -(Vector2i theFirst, Vector2i theSecond)
		{
			return new Vector2i(theFirst.x - theSecond.x, theFirst.y - theSecond.y);
		}

		public static bool operator ==(Vector2i theFirst, Vector2i theSecond)
		{
			return theFirst.x == theSecond.x && theFirst.y == theSecond.y;
		}

		public static bool operator !=(Vector2i theFirst, Vector2i theSecond)
		{
			return theFirst.x != theSecond.x || theFirst.y != theSecond.y;
		}

		//-------------------------------------------------
		// Из вещественных координат - целая клетка, в которую попадает точка
		public static explicit operator Vector2i(Vector2 theVector)
		{
			return new Vector2i((int)Math.Floor(theVector.x), (int)Math.Floor(theVector.y));
		}

		public static explicit operator Vector2i(Vector3 theVector)
		{
			return new Vector2i((int)Math.Floor(theVector.x), (int)Math.Floor(theVector.y));
		}

		public static implicit operator Vector2(Vector2i theVector)
		{
			return new Vector2(theVector.x, theVector.y);
		}

		public static explicit operator Vector3(Vector2i theVector)
		{
			return new Vector3(theVector.x, theVector.y, 0.0f);
		}

		//-------------------------------------------------
		public bool Equals(Vector2i theOther)
		{
			return x == theOther.x && y == theOther.y;
		}

		public override bool Equals(object theObject)
		{
			return theObject is Vector2i && Equals((Vector2i)theObject);
		}

		public override int GetHashCode()
		{
			return (x * 397) ^ y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
	//================================================================================
}

using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Base
{
	/// <summary>
	/// Small extension methods of the game code.
	/// </summary>
	public static class GameExtensions
	{
		/// <summary>
		/// Removes the first item of the list and returns it (default when the list is empty).
		/// </summary>
		public static T PopFirst<T>(this List<T> theList)
		{
			if (theList == null || theList.Count == 0)
				return default(T);

			T anItem = theList[0];
			theList.RemoveAt(0);
			return anItem;
		}

		/// <summary>
		/// A random item of the array (default when the array is empty).
		/// </summary>
		public static T GetOne<T>(this T[] theArray)
		{
			if (theArray == null || theArray.Length == 0)
				return default(T);

			return theArray[Random.Range(0, theArray.Length)];
		}

		/// <summary>
		/// Puts the items in a random order (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T>(this IList<T> theList)
		{
			if (theList == null)
				return;

			for (int i = theList.Count - 1; i > 0; --i)
			{
				int j = Random.Range(0, i + 1);
				T anItem = theList[i];
				theList[i] = theList[j];
				theList[j] = anItem;
			}
		}

		/// <summary>
		/// Logs a message marked with the type of the sender.
		/// </summary>
		public static void DebugMsg(this object theSender, string theMessage)
		{
			string aName = theSender != null ? theSender.GetType().Name : "null";
			Debug.Log("[" + aName + "] " + theMessage);
		}

		/// <summary>
		/// The text in a rich-text colour tag: &lt;color=#RRGGBBAA&gt;text&lt;/color&gt;.
		/// </summary>
		public static string Color(this string theText, Color theColor)
		{
			return "<color=#" + ColorUtility.ToHtmlStringRGBA(theColor) + ">" + theText + "</color>";
		}
	}
}

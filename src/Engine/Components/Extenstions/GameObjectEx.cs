using UnityEngine;

namespace Engine.Components.Extenstions
{
	//================================================================================
	// Поиск дочерних объектов и компонентов.
	// theWarning: сообщить в лог, если ничего не найдено (false - когда
	// отсутствие ожидаемо). Неактивные объекты тоже находятся.
	public static class GameObjectEx
	{
		//-------------------------------------------------
		// Объект с именем theName среди всех потомков (поиск в ширину).
		public static GameObject FindRecursive(this GameObject theObject, string theName)
		{
			return FindRecursive(theObject, theName, true);
		}

		public static GameObject FindRecursive(this GameObject theObject, string theName, bool theWarning)
		{
			Transform aTransform = theObject != null ? FindTransform(theObject.transform, theName) : null;
			if (aTransform == null)
			{
				if (theWarning) Debug.LogWarningFormat("FindRecursive: '{0}' not found in '{1}'", theName, theObject != null ? theObject.name : "null");
				return null;
			}
			return aTransform.gameObject;
		}

		//-------------------------------------------------
		// Компонент T на потомке с именем theName.
		public static T FindRecursive<T>(this GameObject theObject, string theName) where T : Component
		{
			GameObject aChild = FindRecursive(theObject, theName, true);
			if (aChild == null) return null;

			T aComponent = aChild.GetComponent<T>();
			if (aComponent == null)
			{
				Debug.LogWarningFormat("FindRecursive: '{0}' has no {1}", theName, typeof(T).Name);
			}
			return aComponent;
		}

		// Первый компонент T на самом объекте или его потомках.
		public static T FindRecursive<T>(this GameObject theObject) where T : Component
		{
			return FindRecursive<T>(theObject, true);
		}

		public static T FindRecursive<T>(this GameObject theObject, bool theWarning) where T : Component
		{
			T aComponent = theObject != null ? theObject.GetComponentInChildren<T>(true) : null;
			if (aComponent == null && theWarning)
			{
				Debug.LogWarningFormat("FindRecursive: no {0} in '{1}'", typeof(T).Name, theObject != null ? theObject.name : "null");
			}
			return aComponent;
		}

		//-------------------------------------------------
		// Прямой потомок с именем theName.
		public static GameObject FindChild(this GameObject theObject, string theName, bool theWarning)
		{
			if (theObject != null)
			{
				Transform aParent = theObject.transform;
				for (int i = 0; i < aParent.childCount; i++)
				{
					Transform aChild = aParent.GetChild(i);
					if (aChild.name == theName)
					{
						return aChild.gameObject;
					}
				}
			}

			if (theWarning) Debug.LogWarningFormat("FindChild: '{0}' not found in '{1}'", theName, theObject != null ? theObject.name : "null");
			return null;
		}

		//-------------------------------------------------
		// Компонент T на объекте, затем у предков, затем у потомков
		// (цель часто - коллайдер внутри объекта-владельца).
		public static T GetComponentInHeirarchy<T>(this GameObject theObject) where T : Component
		{
			if (theObject == null) return null;

			T aComponent = theObject.GetComponentInParent<T>();
			if (aComponent == null)
			{
				aComponent = theObject.GetComponentInChildren<T>(true);
			}
			return aComponent;
		}

		//-------------------------------------------------
		// Place of the object among its siblings (its transform's).
		public static int GetSiblingIndex(this GameObject theObject)
		{
			return theObject.transform.GetSiblingIndex();
		}

		public static void SetSiblingIndex(this GameObject theObject, int theIndex)
		{
			theObject.transform.SetSiblingIndex(theIndex);
		}

		//-------------------------------------------------
		private static Transform FindTransform(Transform theRoot, string theName)
		{
			System.Collections.Generic.Queue<Transform> aQueue = new System.Collections.Generic.Queue<Transform>();
			aQueue.Enqueue(theRoot);

			while (aQueue.Count > 0)
			{
				Transform aParent = aQueue.Dequeue();
				for (int i = 0; i < aParent.childCount; i++)
				{
					Transform aChild = aParent.GetChild(i);
					if (aChild.name == theName)
					{
						return aChild;
					}
					aQueue.Enqueue(aChild);
				}
			}
			return null;
		}
	}
	//================================================================================
}

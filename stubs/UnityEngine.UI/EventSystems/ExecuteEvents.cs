// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity UI): sends an event to the handlers on a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		private static readonly EventFunction<IPointerEnterHandler> sPointerEnterHandler = ExecutePointerEnter;
		private static readonly EventFunction<IPointerExitHandler> sPointerExitHandler = ExecutePointerExit;
		private static readonly EventFunction<IPointerClickHandler> sPointerClickHandler = ExecutePointerClick;
		private static readonly EventFunction<ISelectHandler> sSelectHandler = ExecuteSelect;
		private static readonly EventFunction<IDeselectHandler> sDeselectHandler = ExecuteDeselect;
		private static readonly EventFunction<ISubmitHandler> sSubmitHandler = ExecuteSubmit;

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler
		{
			get { return sPointerEnterHandler; }
		}

		public static EventFunction<IPointerExitHandler> pointerExitHandler
		{
			get { return sPointerExitHandler; }
		}

		public static EventFunction<IPointerClickHandler> pointerClickHandler
		{
			get { return sPointerClickHandler; }
		}

		public static EventFunction<ISelectHandler> selectHandler
		{
			get { return sSelectHandler; }
		}

		public static EventFunction<IDeselectHandler> deselectHandler
		{
			get { return sDeselectHandler; }
		}

		public static EventFunction<ISubmitHandler> submitHandler
		{
			get { return sSubmitHandler; }
		}

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T aData = data as T;
			if (aData == null)
			{
				throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data != null ? data.GetType().ToString() : "null", typeof(T)));
			}
			return aData;
		}

		/// <summary>
		/// Calls the functor on every active and enabled component of the target that implements T.
		/// Returns whether there was at least one such component.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> aHandlers = GetEventList<T>(target);
			foreach (T aHandler in aHandlers)
			{
				try
				{
					functor(aHandler, eventData);
				}
				catch (Exception aException)
				{
					Debug.LogError(aException.ToString());
				}
			}
			return aHandlers.Count > 0;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetEventList<T>(go).Count > 0;
		}

		/// <summary>The object, from the root up its parents, that first has a handler for T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			Transform aTransform = root.transform;
			while (aTransform != null)
			{
				if (CanHandleEvent<T>(aTransform.gameObject))
				{
					return aTransform.gameObject;
				}
				aTransform = aTransform.parent;
			}
			return null;
		}

		private static List<T> GetEventList<T>(GameObject theObject) where T : IEventSystemHandler
		{
			List<T> aHandlers = new List<T>();
			if (theObject == null || !theObject.activeInHierarchy)
			{
				return aHandlers;
			}
			foreach (Component aComponent in theObject.GetComponents<Component>())
			{
				if (!(aComponent is T))
				{
					continue;
				}
				Behaviour aBehaviour = aComponent as Behaviour;
				if (aBehaviour != null && !aBehaviour.isActiveAndEnabled)
				{
					continue;
				}
				aHandlers.Add((T)(object)aComponent);
			}
			return aHandlers;
		}

		private static void ExecutePointerEnter(IPointerEnterHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnPointerEnter(ValidateEventData<PointerEventData>(theEventData));
		}

		private static void ExecutePointerExit(IPointerExitHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnPointerExit(ValidateEventData<PointerEventData>(theEventData));
		}

		private static void ExecutePointerClick(IPointerClickHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnPointerClick(ValidateEventData<PointerEventData>(theEventData));
		}

		private static void ExecuteSelect(ISelectHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnSelect(theEventData);
		}

		private static void ExecuteDeselect(IDeselectHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnDeselect(theEventData);
		}

		private static void ExecuteSubmit(ISubmitHandler theHandler, BaseEventData theEventData)
		{
			theHandler.OnSubmit(theEventData);
		}
	}
}

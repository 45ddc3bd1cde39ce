// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): keeps the selected object and ticks the input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> sEventSystems = new List<EventSystem>();

		private readonly List<BaseInputModule> mInputModules = new List<BaseInputModule>();
		private BaseInputModule mCurrentInputModule;
		private GameObject mCurrentSelected;
		private bool mSelectionGuard;
		private BaseEventData mDummyData;

		/// <summary>The first enabled EventSystem.</summary>
		public static EventSystem current
		{
			get { return sEventSystems.Count > 0 ? sEventSystems[0] : null; }
		}

		public BaseInputModule currentInputModule
		{
			get { return mCurrentInputModule; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return mCurrentSelected; }
		}

		internal bool alreadySelecting
		{
			get { return mSelectionGuard; }
		}

		/// <summary>Collects the active input modules on this object; the first one becomes the current module.</summary>
		public void UpdateModules()
		{
			mInputModules.Clear();
			foreach (BaseInputModule aModule in GetComponents<BaseInputModule>())
			{
				if (aModule != null && aModule.IsActive())
				{
					mInputModules.Add(aModule);
				}
			}
			if (mCurrentInputModule == null || !mInputModules.Contains(mCurrentInputModule))
			{
				mCurrentInputModule = mInputModules.Count > 0 ? mInputModules[0] : null;
			}
		}

		/// <summary>Selects the object: the old one receives OnDeselect, the new one OnSelect.</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (mSelectionGuard)
			{
				Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
				return;
			}
			if (selected == mCurrentSelected)
			{
				return;
			}
			mSelectionGuard = true;
			try
			{
				ExecuteEvents.Execute<IDeselectHandler>(mCurrentSelected, pointer, ExecuteEvents.deselectHandler);
				mCurrentSelected = selected;
				ExecuteEvents.Execute<ISelectHandler>(mCurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				mSelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			if (mDummyData == null)
			{
				mDummyData = new BaseEventData(this);
			}
			mDummyData.Reset();
			SetSelectedGameObject(selected, mDummyData);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			sEventSystems.Add(this);
			UpdateModules();
		}

		protected override void OnDisable()
		{
			sEventSystems.Remove(this);
			base.OnDisable();
		}

		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}
			if (mCurrentInputModule == null || !mCurrentInputModule.IsActive())
			{
				UpdateModules();
			}
			if (mCurrentInputModule != null)
			{
				mCurrentInputModule.Process();
			}
		}
	}
}

// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity UI): an input module that the EventSystem ticks.
namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		private EventSystem mEventSystem;

		protected EventSystem eventSystem
		{
			get
			{
				if (mEventSystem == null)
				{
					mEventSystem = GetComponent<EventSystem>();
				}
				return mEventSystem;
			}
		}

		/// <summary>Called by the EventSystem once a frame while this is its current module.</summary>
		public abstract void Process();

		protected override void OnEnable()
		{
			base.OnEnable();
			if (eventSystem != null)
			{
				eventSystem.UpdateModules();
			}
		}

		protected override void OnDisable()
		{
			if (eventSystem != null)
			{
				eventSystem.UpdateModules();
			}
			base.OnDisable();
		}
	}
}

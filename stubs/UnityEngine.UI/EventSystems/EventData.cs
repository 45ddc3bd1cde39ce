// Stand-in for UnityEngine.EventSystems.AbstractEventData, BaseEventData and PointerEventData (Unity UI).
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		private bool mUsed;

		public virtual bool used
		{
			get { return mUsed; }
		}

		public virtual void Reset()
		{
			mUsed = false;
		}

		public virtual void Use()
		{
			mUsed = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem mEventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			mEventSystem = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }

		public InputButton button { get; set; }

		public int clickCount { get; set; }

		public GameObject pointerEnter { get; set; }

		public GameObject pointerPress { get; set; }
	}
}

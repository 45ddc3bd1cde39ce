using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;

namespace Engine.UI.Components
{
	//================================================================================
	// Прокрутка ScrollRect кнопками (геймпад): нормализованная позиция меняется
	// на шаг mStep в пределах [0, 1] (по вертикали 1 - верх, по горизонтали 0 - лево).
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollRectAssistant : MonoBehaviour
	{
		[SerializeField]
		[FieldName("Step")]
		protected float mStep = 0.1f;

		protected ScrollRect mScrollRect;

		//-------------------------------------------------
		public void ScrollLeft()
		{
			ScrollHorizontal(-mStep);
		}

		public void ScrollRight()
		{
			ScrollHorizontal(mStep);
		}

		public void ScrollUp()
		{
			ScrollVertical(mStep);
		}

		public void ScrollDown()
		{
			ScrollVertical(-mStep);
		}

		//-------------------------------------------------
		private void ScrollHorizontal(float theDelta)
		{
			ScrollRect aScrollRect = GetScrollRect();
			if (aScrollRect == null) return;

			aScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(aScrollRect.horizontalNormalizedPosition + theDelta);
		}

		private void ScrollVertical(float theDelta)
		{
			ScrollRect aScrollRect = GetScrollRect();
			if (aScrollRect == null) return;

			aScrollRect.verticalNormalizedPosition = Mathf.Clamp01(aScrollRect.verticalNormalizedPosition + theDelta);
		}

		private ScrollRect GetScrollRect()
		{
			if (mScrollRect == null)
			{
				mScrollRect = GetComponent<ScrollRect>();
			}
			return mScrollRect;
		}
	}
	//================================================================================
}

using UnityEngine;
using UnityEngine.EventSystems;
using Engine.Attributes;
using Engine.Common;

namespace Engine.UI.Components
{
	//================================================================================
	// Владелец подсказки: хранит текст подсказки (TextId - ключ локализации или
	// готовый Text) и обработчик тегов, и показывает его в метке подсказки,
	// пока на объект наведён указатель или объект выбран (геймпад).
	// Одну метку подсказки делят несколько владельцев: скрывает её тот, кто показал.
	public class TooltipOwner : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField]
		[FieldName("Tooltip Label")]
		protected TextLabel mTooltip;

		[SerializeField]
		[FieldName("Text Id")]
		protected string mTextId = string.Empty;

		[SerializeField]
		[FieldName("Text")]
		protected string mText = string.Empty;

		protected TagProccessor.TagHandler mTagHandler;

		private static TooltipOwner sShownOwner;

		//-------------------------------------------------
		public string TextId
		{
			get { return mTextId; }
			set
			{
				mTextId = value ?? string.Empty;
				Refresh();
			}
		}

		public string Text
		{
			get { return mText; }
			set
			{
				mText = value ?? string.Empty;
				Refresh();
			}
		}

		public TagProccessor.TagHandler TagHandler
		{
			get { return mTagHandler; }
			set { mTagHandler = value; }
		}

		protected bool IsShown
		{
			get { return object.ReferenceEquals(sShownOwner, this); }
		}

		//-------------------------------------------------
		// Переносит текущий текст в метку, если подсказка сейчас показана.
		public void Refresh()
		{
			if (IsShown)
			{
				ApplyText();
			}
		}

		protected void Show()
		{
			if (mTooltip == null) return;

			sShownOwner = this;
			ApplyText();
			mTooltip.gameObject.SetActive(true);
		}

		protected void Hide()
		{
			if (!IsShown) return;

			sShownOwner = null;
			if (mTooltip != null)
			{
				mTooltip.gameObject.SetActive(false);
			}
		}

		//-------------------------------------------------
		public void OnPointerEnter(PointerEventData theEventData)
		{
			Show();
		}

		public void OnPointerExit(PointerEventData theEventData)
		{
			Hide();
		}

		public void OnSelect(BaseEventData theEventData)
		{
			Show();
		}

		public void OnDeselect(BaseEventData theEventData)
		{
			Hide();
		}

		protected virtual void OnDisable()
		{
			Hide();
		}

		//-------------------------------------------------
		private void ApplyText()
		{
			if (mTooltip == null) return;

			mTooltip.ClearTagHandlers();
			if (mTagHandler != null)
			{
				mTooltip.AddTagHandler(mTagHandler);
			}

			if (!string.IsNullOrEmpty(mTextId))
			{
				mTooltip.TextId = mTextId;
			}
			else
			{
				mTooltip.Text = mText;
			}
		}
	}
	//================================================================================
}

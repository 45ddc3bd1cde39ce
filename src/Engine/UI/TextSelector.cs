using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Engine.Attributes;

namespace Engine.UI
{
	//================================================================================
	// Переключатель значений "< значение >": список пунктов (ключ локализации
	// или готовый текст и данные), выбранный пункт показывается меткой.
	// SelectPrev/SelectNext (действия игрока) не выходят за края списка, не
	// работают в режиме только чтения и сообщают ChangeEvent; SelectedIndex
	// задаёт выбор без уведомления (начальное значение из настроек).
	public class TextSelector : MonoBehaviour
	{
		[Serializable]
		public class Item
		{
			public string TextId = string.Empty;
			public string Text = string.Empty;

			[NonSerialized]
			public object Data;
		}

		[Serializable]
		public class SelectEvent : UnityEvent<TextSelector>
		{
		}

		[SerializeField]
		[FieldName("Items")]
		protected List<Item> mItems = new List<Item>();

		[SerializeField]
		[FieldName("Selected Index")]
		protected int mSelectedIndex;

		[SerializeField]
		[FieldName("Label")]
		protected TextLabel mLabel;

		[SerializeField]
		[FieldName("Read Only")]
		protected bool mIsReadOnly;

		[SerializeField]
		[FieldName("Change Event")]
		protected SelectEvent mChangeEvent = new SelectEvent();

		//-------------------------------------------------
		public List<Item> Items
		{
			get { return mItems; }
		}

		public int SelectedIndex
		{
			get { return mSelectedIndex; }
			set { Select(value, false); }
		}

		public bool IsReadOnly
		{
			get { return mIsReadOnly; }
			set { mIsReadOnly = value; }
		}

		//-------------------------------------------------
		public Item GetItem(int theIndex)
		{
			return (theIndex >= 0 && theIndex < mItems.Count) ? mItems[theIndex] : null;
		}

		public void AddItem(string theText, object theData)
		{
			Item aItem = new Item();
			aItem.Text = theText ?? string.Empty;
			aItem.Data = theData;
			mItems.Add(aItem);

			if (mItems.Count == 1)
			{
				UpdateLabel();
			}
		}

		public void RemoveAllItems()
		{
			mItems.Clear();
			mSelectedIndex = 0;
			UpdateLabel();
		}

		//-------------------------------------------------
		public void SelectPrev()
		{
			if (mIsReadOnly || mSelectedIndex <= 0) return;

			Select(mSelectedIndex - 1, true);
		}

		public void SelectNext()
		{
			if (mIsReadOnly || mSelectedIndex >= mItems.Count - 1) return;

			Select(mSelectedIndex + 1, true);
		}

		// theNotify: сообщить ChangeEvent, если выбор изменился
		public void Select(int theIndex, bool theNotify)
		{
			int aIndex = Math.Max(0, Math.Min(theIndex, mItems.Count - 1));
			bool aChanged = aIndex != mSelectedIndex;

			mSelectedIndex = aIndex;
			UpdateLabel();

			if (aChanged && theNotify && mChangeEvent != null)
			{
				mChangeEvent.Invoke(this);
			}
		}

		//-------------------------------------------------
		private void Start()
		{
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			if (mLabel == null)
			{
				mLabel = GetComponentInChildren<TextLabel>(true);
				if (mLabel == null) return;
			}

			Item aItem = GetItem(mSelectedIndex);
			if (aItem == null)
			{
				mLabel.Text = string.Empty;
			}
			else if (!string.IsNullOrEmpty(aItem.TextId))
			{
				mLabel.TextId = aItem.TextId;
			}
			else
			{
				mLabel.Text = aItem.Text;
			}
		}
	}
	//================================================================================
}

using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.Components;
using Engine.Graphics;
using Engine.UI;
using Quavetro.Game.Utils;
using Item = Quavetro.Game.Settings.Item;

namespace Quavetro.Game.UI
{
	//================================================================================
	// Вид предмета по его Id: картинка предмета и подпись (количество, "3/5" ...).
	// Картинка берётся из спрайтов предметов ("ItemSprites"), неизвестный предмет
	// показывается спрайтом "Unknown", пустой Id ("NULL") прячет картинку.
	// Подпись задаётся владельцем: текстом (LabelText) или ключом (LabelTextId).
	public class ItemView : StateComponent
	{
		public const string EmptyItemId = "NULL";
		public const string UnknownSpriteId = "Unknown";

		[SerializeField]
		[FieldName("Item Image")]
		protected Image mItemImage;

		[SerializeField]
		[FieldName("Label")]
		protected TextLabel mLabel;

		protected string mItemId = EmptyItemId;
		protected Item mItem;
		protected GameBalance mGameBalance;
		protected SpriteContainer mSprites;

		//-------------------------------------------------
		public string ItemId
		{
			get { return mItemId; }
			set
			{
				string aItemId = string.IsNullOrEmpty(value) ? EmptyItemId : value;
				if (aItemId == mItemId) return;

				mItemId = aItemId;
				mItem = null;
				mInvalidState = true;
			}
		}

		// Описание предмета из баланса (null для пустого или неизвестного Id)
		public Item Item
		{
			get
			{
				if (mItem == null && IsValidItemId(mItemId))
				{
					GameBalance aGameBalance = GetGameBalance();
					mItem = aGameBalance != null ? aGameBalance.Items.Get(mItemId) : null;
				}
				return mItem;
			}
		}

		public Image ItemImage
		{
			get { return mItemImage; }
		}

		public TextLabel Label
		{
			get { return mLabel; }
		}

		public string LabelText
		{
			get { return mLabel != null ? mLabel.Text : string.Empty; }
			set
			{
				if (mLabel != null) mLabel.Text = value;
			}
		}

		public string LabelTextId
		{
			get { return mLabel != null ? mLabel.TextId : string.Empty; }
			set
			{
				if (mLabel != null) mLabel.TextId = value;
			}
		}

		public Color LabelColor
		{
			get { return mLabel != null ? mLabel.Color : Color.white; }
			set
			{
				if (mLabel != null) mLabel.Color = value;
			}
		}

		public bool LabelEnabled
		{
			get { return mLabel != null && mLabel.gameObject.activeSelf; }
			set
			{
				if (mLabel != null && mLabel.gameObject.activeSelf != value)
				{
					mLabel.gameObject.SetActive(value);
				}
			}
		}

		//-------------------------------------------------
		public static bool IsValidItemId(string theItemId)
		{
			return !string.IsNullOrEmpty(theItemId) && theItemId != EmptyItemId;
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();

			DContainer.TryResolve(out mGameBalance);
			DContainer.TryResolveNamed("ItemSprites", out mSprites);

			if (mLabel != null) mLabel.Expose();
		}

		protected override void OnDispose()
		{
			if (mLabel != null) mLabel.Dispose();

			mItem = null;
			mGameBalance = null;
			mSprites = null;

			base.OnDispose();
		}

		protected override void OnUpdateState()
		{
			if (mItemImage == null) return;

			bool aVisible = IsValidItemId(mItemId);
			if (mItemImage.gameObject.activeSelf != aVisible)
			{
				mItemImage.gameObject.SetActive(aVisible);
			}
			mItemImage.enabled = aVisible;

			if (!aVisible) return;

			Sprite aSprite = GetSprite(mItemId);
			if (aSprite == null)
			{
				aSprite = GetSprite(UnknownSpriteId);
			}
			mItemImage.sprite = aSprite;
		}

		//-------------------------------------------------
		private GameBalance GetGameBalance()
		{
			if (mGameBalance == null)
			{
				DContainer.TryResolve(out mGameBalance);
			}
			return mGameBalance;
		}

		private Sprite GetSprite(string theItemId)
		{
			if (mSprites == null)
			{
				DContainer.TryResolveNamed("ItemSprites", out mSprites);
			}
			return mSprites != null ? mSprites.GetSprite(theItemId) : null;
		}
	}
	//================================================================================
}

/*
 * Renders one storage Cell in the UI: item sprite, stack count, durability text, a fill bar
 * coloured by thresholds, tooltip text, and placeholder or background toggling. OnExpose finds the
 * child parts by name. OnUpdateState redraws all of them from the bound cell, and changes only
 * mark the state invalid. SetCell moves the subscription to the cell's ChangeEvent, whose handler
 * only raises the invalid flag. OnDispose unbinds the cell and drops the child references and
 * handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Engine;
using Engine.UI;
using Engine.Attributes;
using Engine.Components;
using Engine.Components.Extenstions;
using Engine.UI.Components;
using Engine.Graphics;

using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.Packs;

namespace Quavetro.Game.UI
{
	[ExecuteInEditMode]
	public class CellView : StateComponent
	{
		// types

		public delegate void EventHandler(CellView theCell);
		public delegate string TextHandler(CellView theCell);

		// props

		public int Id { get { return mId; } set { mId = value; } }
		/// <summary>
		/// Returns the literal "NULL" when no pack is bound.
		/// </summary>
		public string PackId { get { return (Pack == null) ? "NULL" : Pack.Id; } }
		public string ItemId { get { return (Pack == null) ? null : Pack.ItemId; } }
		public int ItemCount { get { return (Pack == null) ? 0 : Pack.ItemCount; } }
		
		public Cell Cell { get { return mCell; } }
		public Pack Pack { get { return (mCell == null) ? null : mCell.Pack; } }
		public Item Item { get { return (Pack == null) ? null : Pack.Item; } }

		public bool IsValidPack { get { return Pack != null; } }
		/// <summary>
		/// True both when there is no pack and when the pack reports itself empty; this drives the
		/// placeholder and item back in OnUpdateState.
		/// </summary>
		public bool IsEmpty { get { return Pack == null || Pack.IsEmpty; } }

		public Sprite Sprite { get { return (mItemImage != null) ? mItemImage.sprite : null; } }

		public Engine.Common.TagProccessor.TagHandler TagHandler
		{
			get { return mTagHandler; }
			set
			{
				// The view is invalidated only on a real change, so assigning the same handler
				// again triggers no redraw.
				if(mTagHandler != value)
				{
					mTagHandler = value;
					this.InvalidateState();
				}
			}
		}

		// fields

		[FieldName("Show One Number")]
		[SerializeField]
		bool mShowOneNumber = true;

		[FieldName("Show Tooltip")]
		[SerializeField]
		bool mShowTooltip = true;

		[FieldName("Place Holder")]
		[SerializeField]
		GameObject mPlaceHolder = null;

		[FieldName("Item Back")]
		[SerializeField]
		protected GameObject mItemBack = null;

		[FieldName("Hight Durability Color")]
		[SerializeField]
		protected Color mHighDurabilityColor = Color.green;
		[FieldName("Medium Durability Color")]
		[SerializeField]
		protected Color mMediumDurabilityColor = Color.yellow;
		[FieldName("Low Durability Color")]
		[SerializeField]
		protected Color mLowDurabilityColor = Color.red;
		[FieldName("Hight Durability Threshold")]
		[SerializeField]
		protected float mHighDurabilityThreshold = 0.8f;
		[FieldName("Medium Durability Threshold")]
		[SerializeField]
		protected float mMediumDurabilityThreshold = 0.5f;

		// protected

		protected int mId = -1;
		protected Image mItemImage = null;
		protected TextMeshProUGUI mCountTextMesh = null;
		protected TextMeshProUGUI mDurabilityTextMesh = null;
		protected Image mDurabilityImage = null;
		protected GameObject mDurabilityBack = null;
		protected Image mHilightImage = null;
		protected UiTooltipOwner mTooltipOwner = null;
		protected Cell mCell = null;
		protected TextHandler mDescriptionHandler = null;
		protected Engine.Common.TagProccessor.TagHandler mTagHandler = null;
		protected readonly SpriteContainer mSprites;

		private EventHandler mChangeEvent = null;

		// public
		
		public CellView()
		{
			// Sprites are resolved in the constructor; GetItemSprite returns null if the container
			// is null.
			mSprites = DContainer.ResolveNamed<SpriteContainer>("ItemSprites");
		}

		#region IMPLEMENTATION

		public event EventHandler ChangeEvent
		{
			// Removing before adding keeps each handler subscribed at most once, so adding the
			// same handler twice still calls it once per event.
			add { mChangeEvent -= value; mChangeEvent += value; }
			remove { mChangeEvent -= value; }
		}

		#endregion // IMPLEMENTATION

		// protected

		protected override void OnExpose()
		{
			mItemImage = gameObject.FindRecursive<Image>("Item");
			mCountTextMesh = gameObject.FindRecursive<TextMeshProUGUI>("Label");
			mDurabilityTextMesh = gameObject.FindRecursive<TextMeshProUGUI>("Durability");
			mDurabilityImage = gameObject.FindRecursive<Image>("DurabilityImage");
			mDurabilityBack = gameObject.FindRecursive("DurabilityBack", false);
			mHilightImage = gameObject.FindRecursive<Image>("Hilight");
			
			// A serialized item back wins; the child named "BackItem" is used only when none is
			// assigned.
			if(mItemBack == null)
				mItemBack = gameObject.FindRecursive("BackItem", false);
			
			mTooltipOwner = GetComponent<UiTooltipOwner>();
		}

		protected override void OnDispose()
		{
			this.SetCell(null);

			mItemImage = null;
			mCountTextMesh = null;
			mDurabilityTextMesh = null;
			mDurabilityImage = null;
			mDurabilityBack = null;
			mHilightImage = null;

			mChangeEvent = null;
			mDescriptionHandler = null;
			mTagHandler = null;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if(mHilightImage != null)
			{
				// The highlight is hidden by zeroing its alpha while keeping its colour.
				Color color = mHilightImage.color;
				color.a = 0.0f;
				mHilightImage.color = color;
			}
			
			// reset scale
			if(mItemImage != null)
				mItemImage.rectTransform.localScale = Vector3.one;
		}

		protected override void OnUpdateState()
		{
			// The sprite and count show only for a positive count and a real item id. For example,
			// a pack with count 0 hides both, while the placeholder and back still follow IsEmpty.
			bool isVisible = ItemCount > 0 && !string.IsNullOrEmpty(ItemId) && ItemId != "NULL";

			if(mItemImage != null)
			{
				if(mItemImage.gameObject.activeSelf != isVisible)
					mItemImage.gameObject.SetActive(isVisible);

				mItemImage.enabled = isVisible;
			}

			if(mItemImage != null)
			{
				// A null item or a missing sprite falls back to the "Unknown" sprite;
				// SetNativeSize then resizes the image to that sprite.
				Sprite sprite = (Item != null) ? GetItemSprite(Item.Id) : null;
				if(sprite == null)
					sprite = GetItemSprite("Unknown");
				
				mItemImage.sprite = sprite;
				mItemImage.SetNativeSize();
			}
			
			if(mCountTextMesh != null)
			{
				mCountTextMesh.enabled = isVisible;
				// With mShowOneNumber off, a count of 1 shows blank and 5 shows "5".
				mCountTextMesh.text = (ItemCount > 1 || mShowOneNumber) ? ItemCount.ToString() : string.Empty;
			}

			if(mDurabilityTextMesh != null)
			{
				// Permanent durability hides the percentage; the durability background below uses
				// the same test.
				mDurabilityTextMesh.enabled = isVisible && mCell != null && mCell.PackDurabilityType != DurabilityType.Permananet;
				mDurabilityTextMesh.text = (mCell != null) ? mCell.PackDurabilityPercent + "%" : string.Empty;
			}

			if(mDurabilityImage != null)
			{
				mDurabilityBack.SetActive(isVisible && mCell != null && mCell.PackDurabilityType != DurabilityType.Permananet);

				float ratio = (mCell != null) ? mCell.PackDurabilityRatio : 0.0f;
				
				// With the default thresholds 0.8 and 0.5, a ratio of 0.9 or exactly 0.8 is high,
				// 0.6 or exactly 0.5 is medium, and 0.3 is low.
				Color color = mMediumDurabilityColor;
				if(ratio >= mHighDurabilityThreshold)
					color = mHighDurabilityColor;
				else if(ratio < mMediumDurabilityThreshold)
					color = mLowDurabilityColor;

				mDurabilityImage.color = color;
				mDurabilityImage.fillAmount = ratio;
			}

			if(mTooltipOwner != null && mShowTooltip)
			{
				// TextId is cleared and Text is filled from GetItemDescription; Refresh then
				// applies the text and tag handler.
				mTooltipOwner.TextId = string.Empty;
				mTooltipOwner.Text = GetItemDescription();
				mTooltipOwner.TagHandler = mTagHandler;
				mTooltipOwner.Refresh();
			}

			if(mPlaceHolder != null)
				mPlaceHolder.SetActive(IsEmpty);

			if(mItemBack != null)
				mItemBack.SetActive(!IsEmpty);
		}

		public void SetCell(Cell theCell)
		{
			// Rebinding the same cell is a no-op, which avoids a second subscription.
			if(object.ReferenceEquals(mCell, theCell))
				return;

			// Unsubscribing from the old cell first stops it from invalidating this view after the
			// switch.
			if(mCell != null)
				mCell.ChangeEvent -= OnStorageCellChanged;

			mCell = theCell;

			// The view is invalidated even when the new cell is null, so the next update clears
			// the display.
			this.InvalidateState();

			if(mCell != null)
				mCell.ChangeEvent += OnStorageCellChanged;
		}

		private void OnStorageCellChanged(Cell theCell)
		{
			// Only the flag is set; no redraw happens inside the cell's event.
			mInvalidState = true;
		}

		public Sprite GetItemSprite(string theItemId)
		{
			return (mSprites != null) ? mSprites.GetSprite(theItemId) : null;
		}

		public void SetDescriptionHandler(TextHandler theDescHandler)
		{
			mDescriptionHandler = theDescHandler;
		}

		public string GetItemDescription()
		{
			// Empty cells have no description. Otherwise a handler set through
			// SetDescriptionHandler overrides the pack's own text.
			if(this.IsEmpty || Pack == null)
				return string.Empty;

			return (mDescriptionHandler != null) ? mDescriptionHandler(this) : Pack.GetItemDescription();
		}

		public string GetItemName()
		{
			if(this.IsEmpty || Item == null)
				return string.Empty;
			
			return Item.GetItemName();
		}

		public void RemovePack()
		{
			if(mCell != null)
				mCell.RemovePack();
		}

		public int AddPack(Pack thePack)
		{
			// Returns 0 when no cell is bound; otherwise it passes on the result of Cell.AddPack.
			return (mCell != null) ? mCell.AddPack(thePack) : 0;
		}

		public void SetPack(Pack thePack)
		{
			if(mCell != null)
				mCell.SetPack(thePack);
		}
	}
}

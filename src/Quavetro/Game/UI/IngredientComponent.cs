using UnityEngine;
using Engine.Attributes;
using Engine.Components;
using Engine.UI;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI
{
	//================================================================================
	// Ингредиент рецепта или запроса (задание, ультиматум): картинка предмета и
	// количество. С актором количество пишется как "есть/нужно" зелёным, если
	// предметов хватает, и красным, если нет; без актора - просто число (награда).
	public class IngredientComponent : StateComponent
	{
		[SerializeField]
		[FieldName("Item View")]
		protected ItemView mItemView;

		[SerializeField]
		[FieldName("Count Label")]
		protected TextLabel mCountLabel;

		[SerializeField]
		[FieldName("Enough Color")]
		protected Color mEnoughColor = Color.green;

		[SerializeField]
		[FieldName("Not Enough Color")]
		protected Color mNotEnoughColor = Color.red;

		protected string mItemId = ItemView.EmptyItemId;
		protected int mItemCount;
		protected Actor mActor;

		//-------------------------------------------------
		public void SetItem(string theItemId, int theItemCount, Actor theActor)
		{
			mItemId = string.IsNullOrEmpty(theItemId) ? ItemView.EmptyItemId : theItemId;
			mItemCount = theItemCount;
			mActor = theActor;
			mInvalidState = true;
		}

		public override void UpdateState()
		{
			base.UpdateState();

			if (mItemView != null) mItemView.UpdateState();
			if (mCountLabel != null) mCountLabel.UpdateState();
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();

			if (mItemView != null) mItemView.Expose();
			if (mCountLabel != null) mCountLabel.Expose();
		}

		protected override void OnDispose()
		{
			if (mItemView != null) mItemView.Dispose();
			if (mCountLabel != null) mCountLabel.Dispose();

			mActor = null;
			mItemId = ItemView.EmptyItemId;
			mItemCount = 0;

			base.OnDispose();
		}

		protected override void OnUpdateState()
		{
			if (mItemView != null)
			{
				mItemView.ItemId = mItemId;
			}

			if (mCountLabel != null)
			{
				if (mActor != null)
				{
					mCountLabel.Text = string.Format("{0}/{1}", ActorItemCount, mItemCount);
					mCountLabel.Color = IsEnough ? mEnoughColor : mNotEnoughColor;
				}
				else
				{
					mCountLabel.Text = mItemCount.ToString();
				}
			}
		}

		//-------------------------------------------------
		// Сколько таких предметов у актора (0 без актора)
		private int ActorItemCount
		{
			get { return mActor != null && ItemView.IsValidItemId(mItemId) ? mActor.GetItemCount(mItemId) : 0; }
		}

		private bool IsEnough
		{
			get { return mActor == null || ActorItemCount >= mItemCount; }
		}
	}
	//================================================================================
}

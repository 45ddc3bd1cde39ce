using UnityEngine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Components;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Forms
{
	//================================================================================
	// Окно постройки по рецепту (сундук, улучшение мастерской ...): заголовок,
	// ингредиенты и цена рецепта, кнопка "построить". Кнопка доступна, когда у
	// актора (с общим хранилищем команды) хватает предметов и денег.
	// Вызывающий задаёт TitleId, Recipe и Actor и в обработчике закрытия читает
	// Result (true - нажата "построить"); предметы забирает RemoveActorItemByRecipe.
	public class BaseBuildForm : Form
	{
		[SerializeField]
		[FieldName("Title Label")]
		protected TextLabel mTitleLabel;

		[SerializeField]
		[FieldName("Recipe Panel")]
		protected RecipeBuildPanel mRecipePanel;

		protected Recipe mRecipe;
		protected Actor mActor;
		protected bool mResult;

		//-------------------------------------------------
		public string TitleId
		{
			get { return mTitleLabel != null ? mTitleLabel.TextId : string.Empty; }
			set
			{
				if (mTitleLabel != null) mTitleLabel.TextId = value;
			}
		}

		public Recipe Recipe
		{
			get { return mRecipe; }
			set
			{
				mRecipe = value;
				if (mRecipePanel != null) mRecipePanel.Recipe = value;
			}
		}

		public Actor Actor
		{
			get { return mActor; }
			set
			{
				mActor = value;
				if (mRecipePanel != null) mRecipePanel.Actor = value;
			}
		}

		public bool Result
		{
			get { return mResult; }
		}

		protected bool CanBuild
		{
			get { return mRecipe != null && (mActor == null || mActor.CanCraftRecipeEx(mRecipe)); }
		}

		//-------------------------------------------------
		// Забирает у актора ингредиенты и цену рецепта
		public bool RemoveActorItemByRecipe()
		{
			if (mActor == null || mRecipe == null) return false;

			return mActor.RemoveItemByRecipeEx(mRecipe);
		}

		public void PressBuild()
		{
			if (!CanBuild) return;

			mResult = true;
			DeactivateSelf();
		}

		public void PressClose()
		{
			mResult = false;
			DeactivateSelf();
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();

			if (mRecipePanel != null)
			{
				mRecipePanel.Expose();
				mRecipePanel.BuildEvent.AddListener(PressBuild);
			}
		}

		protected override void OnDispose()
		{
			if (mRecipePanel != null)
			{
				mRecipePanel.BuildEvent.RemoveListener(PressBuild);
				mRecipePanel.Dispose();
			}

			mRecipe = null;
			mActor = null;

			base.OnDispose();
		}

		protected override void OnBeforeActivate()
		{
			base.OnBeforeActivate();
			mResult = false;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			if (mRecipePanel != null)
			{
				mRecipePanel.InvalidateState();
			}
		}
	}
	//================================================================================
}

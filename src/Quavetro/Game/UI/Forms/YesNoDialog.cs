using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
	//================================================================================
	// Вопрос с ответом "да/нет".
	// ShowText/ShowTextId открывают окно с текстом (готовым или по ключу) и
	// возвращают его, чтобы вызывающий мог настроить кнопку "да" (YesButtonEnable,
	// например, когда не хватает денег). Ответ читается в обработчике закрытия:
	// Result - true, только если нажата "да"; любое другое закрытие - "нет".
	public class YesNoDialog : Form
	{
		public const string PrefabName = "YesNoDialog";

		[SerializeField]
		[FieldName("Text Label")]
		private TextLabel mTextLabel;

		[SerializeField]
		[FieldName("Yes Button")]
		private Button mYesButton;

		[SerializeField]
		[FieldName("No Button")]
		private Button mNoButton;

		private bool mResult;

		//-------------------------------------------------
		public bool Result
		{
			get { return mResult; }
		}

		public string Text
		{
			get { return mTextLabel != null ? mTextLabel.Text : string.Empty; }
			set
			{
				if (mTextLabel != null) mTextLabel.Text = value;
			}
		}

		public string TextId
		{
			get { return mTextLabel != null ? mTextLabel.TextId : string.Empty; }
			set
			{
				if (mTextLabel != null) mTextLabel.TextId = value;
			}
		}

		public bool YesButtonEnable
		{
			get { return mYesButton != null && mYesButton.interactable; }
			set
			{
				if (mYesButton == null) return;

				mYesButton.interactable = value;

				// Фокус геймпада не остаётся на выключенной кнопке
				if (!value && mManager != null && mNoButton != null && mManager.FocusObject == mYesButton.gameObject)
				{
					mManager.FocusObject = mNoButton.gameObject;
				}
			}
		}

		//-------------------------------------------------
		public static YesNoDialog ShowText(string theText, EventHandler theAfterDeactivate = null)
		{
			YesNoDialog aDialog = Show(theAfterDeactivate);
			if (aDialog != null)
			{
				aDialog.Text = theText;
			}
			return aDialog;
		}

		public static YesNoDialog ShowTextId(string theTextId, EventHandler theAfterDeactivate = null)
		{
			YesNoDialog aDialog = Show(theAfterDeactivate);
			if (aDialog != null)
			{
				aDialog.TextId = theTextId;
			}
			return aDialog;
		}

		//-------------------------------------------------
		public void PressYes()
		{
			if (mYesButton != null && !mYesButton.interactable) return;

			mResult = true;
			DeactivateSelf();
		}

		public void PressNo()
		{
			mResult = false;
			DeactivateSelf();
		}

		public override GameObject GetSelectableObject()
		{
			if (mYesButton != null && mYesButton.interactable && mYesButton.isActiveAndEnabled)
			{
				return mYesButton.gameObject;
			}
			if (mNoButton != null && mNoButton.isActiveAndEnabled)
			{
				return mNoButton.gameObject;
			}
			return base.GetSelectableObject();
		}

		//-------------------------------------------------
		protected override void OnActivate()
		{
			base.OnActivate();

			mResult = false;
			if (mYesButton != null)
			{
				mYesButton.interactable = true;
			}
		}

		//-------------------------------------------------
		private static YesNoDialog Show(EventHandler theAfterDeactivate)
		{
			FormManager aFormManager;
			if (!DContainer.TryResolve(out aFormManager) || aFormManager == null)
			{
				return null;
			}
			return aFormManager.Activate<YesNoDialog>(PrefabName, null, theAfterDeactivate);
		}
	}
	//================================================================================
}

using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.Localization;

namespace Engine.UI
{
	//================================================================================
	// Текстовая метка с локализацией.
	// Текст задаётся ключом локализации (TextId) или готовой строкой (Text).
	// Теги "{tag}" вычисляются добавленными обработчиками, оставшиеся -
	// локализацией (тег = ключ текста); затем Format подставляет аргументы "{0}".
	// Результат пишется в TextMeshPro того же объекта; смена языка перерисовывает
	// метку. Пока ни TextId, ни Text не заданы, текст TextMeshPro не трогается.
	public class TextLabel : StateComponent
	{
		[SerializeField]
		[FieldName("Text Id")]
		protected string mTextId = string.Empty;

		protected string mText;
		protected object[] mFormatArgs;
		protected string mDisplayText = string.Empty;

		protected TMP_Text mTextMesh;
		protected ILocalization mLocalization;
		protected readonly List<TagProccessor.TagHandler> mTagHandlers = new List<TagProccessor.TagHandler>();

		private Color mColor = Color.white;
		private float mFontSize;

		//-------------------------------------------------
		public string TextId
		{
			get { return mTextId; }
			set
			{
				mTextId = value ?? string.Empty;
				mFormatArgs = null;
				Refresh();
			}
		}

		public string Text
		{
			get
			{
				UpdateState();
				return mDisplayText;
			}
			set
			{
				mText = value ?? string.Empty;
				mTextId = string.Empty;
				mFormatArgs = null;
				Refresh();
			}
		}

		public TMP_Text TextMesh
		{
			get
			{
				if (mTextMesh == null)
				{
					mTextMesh = GetComponent<TMP_Text>();
				}
				return mTextMesh;
			}
		}

		public Color Color
		{
			get { return TextMesh != null ? TextMesh.color : mColor; }
			set
			{
				mColor = value;
				if (TextMesh != null) TextMesh.color = value;
			}
		}

		public float FontSize
		{
			get { return TextMesh != null ? TextMesh.fontSize : mFontSize; }
			set
			{
				mFontSize = value;
				if (TextMesh != null) TextMesh.fontSize = value;
			}
		}

		//-------------------------------------------------
		// Текст метки (по TextId или Text) как шаблон string.Format
		public void Format(params object[] theArgs)
		{
			mFormatArgs = theArgs;
			Refresh();
		}

		//-------------------------------------------------
		public void AddTagHandler(TagProccessor.TagHandler theHandler)
		{
			if (theHandler == null || mTagHandlers.Contains(theHandler)) return;

			mTagHandlers.Add(theHandler);
			InvalidateState();
		}

		public void RemoveTagHandler(TagProccessor.TagHandler theHandler)
		{
			if (mTagHandlers.Remove(theHandler))
			{
				InvalidateState();
			}
		}

		public void ClearTagHandlers()
		{
			if (mTagHandlers.Count == 0) return;

			mTagHandlers.Clear();
			InvalidateState();
		}

		//-------------------------------------------------
		protected override void OnDestroy()
		{
			if (mLocalization != null)
			{
				mLocalization.LanguageChanged -= OnLanguageChanged;
				mLocalization = null;
			}
			base.OnDestroy();
		}

		protected override void OnUpdateState()
		{
			base.OnUpdateState();

			string aText;
			if (!string.IsNullOrEmpty(mTextId))
			{
				ILocalization aLocalization = GetLocalization();
				aText = aLocalization != null ? aLocalization.Get(mTextId) : mTextId;
			}
			else if (mText != null)
			{
				aText = mText;
			}
			else
			{
				mDisplayText = TextMesh != null ? TextMesh.text : string.Empty;
				return;
			}

			// сначала теги: "{tag}" в шаблоне сломал бы string.Format, "{0}" теги не трогают
			aText = TagProccessor.ProccessText(aText, EvalTag) ?? string.Empty;

			if (mFormatArgs != null)
			{
				try
				{
					aText = string.Format(aText, mFormatArgs);
				}
				catch (FormatException)
				{
					Debug.LogWarningFormat("TextLabel '{0}': bad format '{1}'", name, aText);
				}
			}

			mDisplayText = aText;

			if (TextMesh != null)
			{
				TextMesh.text = mDisplayText;
			}
		}

		//-------------------------------------------------
		private void Refresh()
		{
			InvalidateState();
			UpdateState();
		}

		private bool EvalTag(string theTag, out string theText)
		{
			for (int i = 0; i < mTagHandlers.Count; i++)
			{
				if (mTagHandlers[i](theTag, out theText))
				{
					return true;
				}
			}

			ILocalization aLocalization = GetLocalization();
			if (aLocalization != null && aLocalization.TryGetText(theTag, out theText))
			{
				return true;
			}

			theText = null;
			return false;
		}

		private ILocalization GetLocalization()
		{
			if (mLocalization == null && DContainer.TryResolve(out mLocalization))
			{
				mLocalization.LanguageChanged += OnLanguageChanged;
			}
			return mLocalization;
		}

		private void OnLanguageChanged(ILocalization theLocalization)
		{
			InvalidateState();
		}
	}
	//================================================================================
}

using System.Collections.Generic;
using Engine.IO;
using UnityEngine;

namespace Engine.Cursor
{
	//================================================================================
	// Менеджер курсора мыши: стек курсоров по имени. Push - показать курсор
	// (например, при наведении на объект), Pop - вернуть предыдущий.
	// Текстура курсора - ресурс ResourcePath/<имя>; пустой стек или пустое имя -
	// системный курсор. Смена применяется в Update (раз в кадр).
	public class Manager
	{
		private readonly List<string> mStack = new List<string>();
		private readonly Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();
		private string mResourcePath = string.Empty;
		private string mCurrent;
		private bool mInvalid = true;

		//-------------------------------------------------
		public string ResourcePath
		{
			get { return mResourcePath; }
			set
			{
				mResourcePath = value ?? string.Empty;
				mTextures.Clear();
				mCurrent = null;
				mInvalid = true;
			}
		}

		public bool Visibility
		{
			get { return UnityEngine.Cursor.visible; }
			set { UnityEngine.Cursor.visible = value; }
		}

		//-------------------------------------------------
		public void Push(string theName)
		{
			mStack.Add(theName ?? string.Empty);
			mInvalid = true;
		}

		public void Pop()
		{
			if (mStack.Count == 0) return;

			mStack.RemoveAt(mStack.Count - 1);
			mInvalid = true;
		}

		//-------------------------------------------------
		public void Update(float theDelta)
		{
			if (!mInvalid) return;
			mInvalid = false;

			string aName = mStack.Count > 0 ? mStack[mStack.Count - 1] : string.Empty;
			if (aName == mCurrent) return;

			mCurrent = aName;
			UnityEngine.Cursor.SetCursor(GetTexture(aName), Vector2.zero, CursorMode.Auto);
		}

		//-------------------------------------------------
		private Texture2D GetTexture(string theName)
		{
			if (string.IsNullOrEmpty(theName)) return null;

			Texture2D aTexture;
			if (mTextures.TryGetValue(theName, out aTexture)) return aTexture;

			aTexture = Resources.Load<Texture2D>(PathEx.Combine2Fs(mResourcePath, theName));
			if (aTexture == null)
			{
				Debug.LogWarningFormat("Cursor '{0}' not found in '{1}'", theName, mResourcePath);
			}

			mTextures.Add(theName, aTexture);
			return aTexture;
		}
	}
	//================================================================================
}

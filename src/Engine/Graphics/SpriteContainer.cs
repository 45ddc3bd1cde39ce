using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Graphics
{
	//================================================================================
	// Хранилище спрайтов (атлас из ресурсов), доступ по имени спрайта
	public class SpriteContainer : IEnumerable<Sprite>, IDisposable
	{
		private readonly Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

		// Текстуры, вырезанные из атласа по спрайту (GetTextureEx)
		private readonly Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

		//-------------------------------------------------
		public SpriteContainer()
		{
		}

		//-------------------------------------------------
		// Загрузка всех спрайтов ресурса thePath (добавляются к уже загруженным)
		public void Load(string thePath)
		{
			if (string.IsNullOrEmpty(thePath)) return;

			Sprite[] aSprites = Resources.LoadAll<Sprite>(thePath);
			if (aSprites == null) return;

			foreach (Sprite aSprite in aSprites)
			{
				if (aSprite == null || mSprites.ContainsKey(aSprite.name)) continue;
				mSprites.Add(aSprite.name, aSprite);
			}
		}

		public void Dispose()
		{
			foreach (Texture2D aTexture in mTextures.Values)
			{
				if (aTexture != null) UnityEngine.Object.Destroy(aTexture);
			}

			mTextures.Clear();
			mSprites.Clear();
		}

		//-------------------------------------------------
		public Sprite GetSprite(string theName)
		{
			Sprite aSprite;
			if (theName != null && mSprites.TryGetValue(theName, out aSprite)) return aSprite;
			return null;
		}

		// Текстура (атлас), на которой лежит спрайт
		public Texture2D GetTexture(string theName)
		{
			Sprite aSprite = GetSprite(theName);
			return aSprite != null ? aSprite.texture : null;
		}

		// Отдельная текстура с пикселями одного спрайта
		public Texture2D GetTextureEx(string theName)
		{
			Texture2D aTexture;
			if (theName != null && mTextures.TryGetValue(theName, out aTexture)) return aTexture;

			Sprite aSprite = GetSprite(theName);
			if (aSprite == null || aSprite.texture == null) return null;

			Rect aRect = aSprite.textureRect;
			int aWidth = (int)aRect.width;
			int aHeight = (int)aRect.height;
			if (aWidth <= 0 || aHeight <= 0) return null;

			aTexture = new Texture2D(aWidth, aHeight);
			aTexture.SetPixels(aSprite.texture.GetPixels((int)aRect.x, (int)aRect.y, aWidth, aHeight));
			aTexture.Apply();

			mTextures.Add(theName, aTexture);
			return aTexture;
		}

		//-------------------------------------------------
		public IEnumerator<Sprite> GetEnumerator()
		{
			return mSprites.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	//================================================================================
}

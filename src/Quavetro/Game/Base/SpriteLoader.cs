/*
 * Caches sprites by name, loaded either from a Resources path or from an AssetBundle; when two
 * sprites share a name, the one loaded first is kept. ConvertTextures copies each cached sprite's
 * rectangle into a new standalone Texture2D stored under the same name. Sprites must be loaded
 * before GetSprite, GetAllNames or ConvertTextures are used, and GetTexture finds entries only
 * after ConvertTextures has run. Dispose empties both caches and destroys the textures it made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Base
{
    public class SpriteLoader
    {
        private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Filled only by ConvertTextures, which creates these textures here; that is why Dispose
        /// destroys them.
        /// </summary>
        private Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

        public SpriteLoader()
        {
        }

        /// <summary>
        /// Only the sprite cache counts; converted textures do not affect this.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return mSprites.Count == 0;
            }
        }

        /// <summary>
        /// Sprites are only removed from the cache, while each converted texture is destroyed and
        /// unloaded.
        /// </summary>
        public void Dispose()
        {
            // Удаляем спрайты
            mSprites.Clear();

            // Очищаем текстуры
            foreach (Texture2D tex in mTextures.Values)
            {
                GameObject.Destroy(tex); // Разрушаем текстуру
                Resources.UnloadAsset(tex);//Выгружаем текстуру
            }

            mTextures.Clear();
        }

        /// <summary>
        /// A missing name logs an error and returns null. ConvertTextures asks only for names taken
        /// from GetAllNames, so its lookups find a sprite.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            if (mSprites.ContainsKey(name))
            {
                return mSprites[name];
            }

            Debug.LogError("Sprite this name " + name + " is not find!");
            return null;
        }

        public Texture2D GetTexture(string name)
        {
            if(mTextures.ContainsKey(name))
            {
                return mTextures[name];
            }

            Debug.LogError("Texture this name " + name + " is not find!");
            return null;
        }

        public void Load(string path)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);

            for (int i = 0; i < sprites.Length; ++i)
            {
                // A later sprite with a name already cached is skipped, and only its name is
                // logged.
                if (!mSprites.ContainsKey(sprites[i].name))
                {
                    mSprites.Add(sprites[i].name, sprites[i]);
                }
                else
                    Debug.Log(sprites[i].name);
            }
        }

        public void Load(AssetBundle bundle)
        {
            // Инициируем спрайты в созданный список
            Sprite[] sprites = bundle.LoadAllAssets<Sprite>();

            foreach (Sprite sprite in sprites)
            {
                // The Unity bool check skips null or destroyed sprites, and duplicate names are
                // skipped without a log.
                if (!sprite || mSprites.ContainsKey(sprite.name))
                {
                    continue;
                }

                mSprites.Add(sprite.name, sprite);
            }
        }

        /// <summary>
        /// textureRect values are floats truncated to int. For a rect at (64, 0) of size 32x32, the
        /// result is a 32x32 texture holding source pixels x 64..95, y 0..31. GetPixels needs the
        /// source texture to be readable.
        /// </summary>
        public void ConvertTextures()
        {
            mTextures.Clear();

            string[] names = GetAllNames();

            for (int i = 0; i < names.Length; ++i)
            {
                Sprite sprite = GetSprite(names[i]);

                // The entry is added first so the later steps can fill it through the dictionary.
                mTextures.Add(names[i], new Texture2D((int)sprite.textureRect.width, (int)sprite.textureRect.height));
        
                Color[] pixels = sprite.texture.GetPixels(
                    (int)sprite.textureRect.x,
                    (int)sprite.textureRect.y,
                    (int)sprite.textureRect.width,
                    (int)sprite.textureRect.height);

                mTextures[names[i]].SetPixels(pixels);
                // Apply uploads the SetPixels data to the GPU; without it the texture renders
                // without the copied pixels.
                mTextures[names[i]].Apply();
            }
        }

        /// <summary>
        /// Names come in dictionary enumeration order. With no sprites, an empty array is returned
        /// after the log message.
        /// </summary>
        public string[] GetAllNames()
        {
            string[] names = new string[mSprites.Count];
            
            int i = 0;
            foreach (string name in mSprites.Keys)
            {
                names[i] = name;
                ++i;
            }

            if (i == 0)
            {
                Debug.Log("Коллекция пуста!");
            }

            return names;
        }
    }
}

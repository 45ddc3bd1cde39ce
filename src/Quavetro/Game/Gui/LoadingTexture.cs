/*
 * Sets its SpriteRenderer's sprite to the entry of textures chosen by index.
 */
namespace Quavetro.Game.Gui
{
	using UnityEngine;

	/// <summary>
	/// Текстура экрана загрузки
	/// </summary>
	/// <remarks>
    /// <para>@deprecated</para>
	/// </remarks>
	public class LoadingTexture : MonoBehaviour
    {
        #region Fields

        public Sprite[] textures;
        #endregion

        public void Selectexture(int index)
		{
			// Out-of-range indices are ignored, as is an object without a SpriteRenderer.
			if (index >= 0 && index < textures.Length)
			{
                var aRend = GetComponent<SpriteRenderer>();
				if( aRend != null )
					aRend.sprite = textures[index];
			}
		}
    }
}

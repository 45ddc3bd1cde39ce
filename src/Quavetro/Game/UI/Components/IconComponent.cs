using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;

namespace Quavetro.Game.UI.Components
{
	//================================================================================
	// Значок с набором картинок: ActivateSprite показывает картинку с данным
	// номером (например, здание: тип * 3 + уровень). Номер вне набора прячет значок.
	[RequireComponent(typeof(Image))]
	public class IconComponent : MonoBehaviour
	{
		[SerializeField]
		[FieldName("Sprites")]
		private Sprite[] mSprites;

		private Image mImage;

		//-------------------------------------------------
		public void ActivateSprite(int theIndex)
		{
			Image aImage = GetImage();
			if (aImage == null) return;

			bool aValid = mSprites != null && theIndex >= 0 && theIndex < mSprites.Length && mSprites[theIndex] != null;

			aImage.sprite = aValid ? mSprites[theIndex] : null;
			aImage.enabled = aValid;
		}

		//-------------------------------------------------
		private Image GetImage()
		{
			if (mImage == null)
			{
				mImage = GetComponent<Image>();
			}
			return mImage;
		}
	}
	//================================================================================
}

// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro (TextMesh Pro): a text label that keeps its text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		private string mText = string.Empty;
		private float mFontSize = 36f;
		private int mMaxVisibleCharacters = 99999;

		public virtual string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}

		public float fontSize
		{
			get { return mFontSize; }
			set { mFontSize = value; }
		}

		/// <summary>How many characters are shown from the start of the text.</summary>
		public int maxVisibleCharacters
		{
			get { return mMaxVisibleCharacters; }
			set { mMaxVisibleCharacters = value; }
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}
	}

	/// <summary>Text on a UI canvas.</summary>
	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>Text in the scene (world space).</summary>
	public class TextMeshPro : TMP_Text
	{
	}
}

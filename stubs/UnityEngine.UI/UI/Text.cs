// Stand-in for UnityEngine.UI.Text (Unity UI): a legacy text label.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string mText = string.Empty;

		public virtual string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}
	}
}

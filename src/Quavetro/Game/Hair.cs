/*
 * Lists hair colours and maps each to a lowercase name. Count marks the number of colours and,
 * like any other unlisted value, maps to an empty string.
 */
namespace Quavetro.Game
{
	/// <summary>
	/// Список цветов волос.
	/// </summary>
	public static class Hair
    {
		public enum Color
		{
			Black,
			Brown,
			White,
			Yellow,
			Count
		}

		public static string GetName(Color theColor)
		{
			switch(theColor)
			{
				case Color.Black: return "black";
				case Color.Brown: return "brown";
				case Color.White: return "white";
				case Color.Yellow: return "yellow";
				default: return string.Empty;
			}
		}
	}
}

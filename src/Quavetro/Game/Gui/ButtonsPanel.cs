using Quavetro.Game.Configs;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Gui
{
	/// <summary>
	/// Messages of the scene buttons: they go to the game log.
	/// </summary>
	public static class ButtonsPanel
	{
		public static void LogMessageId(GameLogMessage theMessage)
		{
			GameForm.LogMessageId(theMessage);
		}
	}
}

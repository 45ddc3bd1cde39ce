using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// An object that belongs to a game balance (a settings table or one of its items).
	/// </summary>
	public interface IGameBalanceHolder
	{
		GameBalance GameBalance { get; }
	}
}

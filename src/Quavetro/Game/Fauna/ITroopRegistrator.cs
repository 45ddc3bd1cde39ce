namespace Quavetro.Game.Fauna
{
	/// <summary>
	/// Gives troops their ids and keeps track of them (and, as ICreatureRegistrator, of their creatures).
	/// </summary>
	public interface ITroopRegistrator : ICreatureRegistrator
	{
		int GetUniqueTroopId();
		bool RegisterTroop(Troop theTroop);
		bool UnregisterTroop(Troop theTroop);
	}
}

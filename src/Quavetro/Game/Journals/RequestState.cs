namespace Quavetro.Game.Journals
{
	/// <summary>
	/// State of a journal record: active until it is complete (the journal lists the complete ones last).
	/// </summary>
	public enum RequestState
	{
		Active,
		Complete,
	}
}

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Achievments; the names are the Steam achievment (and stat) names, the values run without gaps up to MAX.
	/// </summary>
	public enum AchievmentType
	{
		ID_6001,
		ID_6003,
		ID_6006,
		ID_6007,
		ID_6008,
		ID_6009,
		ID_6011,
		ID_6012,
		ID_6013,
		ID_6014,
		ID_6015,
		ID_6018,
		ID_6019,
		ID_6020,
		ID_6021,
		ID_6022,
		ID_6023,
		ID_6024,
		ID_6025,
		ID_6026,
		ID_6027,
		ID_6028,
		ID_6029,
		ID_6030,
		ID_6031,
		ID_6032,
		ID_6033,
		ID_6034,
		ID_6035,
		MAX
	}
}

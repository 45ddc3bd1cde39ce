/*
 * The level list type for castle parts, holding CastlePartLevel entries.
 */
namespace Quavetro.Game.Settings
{
	public class CastlePartLevels : EntityLevels<CastlePartLevel>
	{
		public CastlePartLevels() : base()
		{
		}
	}
}

/*
 * Holds an actor's type, class, name and land as public mutable fields.
 */
using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Actors
{
	public class ActorData
	{
		public ActorDataType			Type;
		public ActorClass				ActorClass;
		/// <summary>
		/// Starts empty rather than null.
		/// </summary>
		public string					Name = string.Empty;
		public Land						Land = Land.Unknown;
	}
}

using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The hero classes of the balance, one per ActorClass (id = the class name).
	/// </summary>
	public class ActorSettings : SortedListSettings<string, Actor>, IChild, IGameBalanceHolder
	{
		private GameBalance mParent;

		public ActorSettings()
		{
			FileName = "ActorSettings.txt";
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		public GameBalance GameBalance
		{
			get { return mParent; }
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId<Actor>(this, "ID_{0}");
		}

		public override string GetInvalidItemId()
		{
			return Actor.InvalidId;
		}
	}
}

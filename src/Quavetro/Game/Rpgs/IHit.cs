namespace Quavetro.Game.Rpgs
{
	using Settings;

	/// <summary>
	/// A hit as its target sees it: who hit, how hard, and which effect it carries.
	/// </summary>
	public interface IHit
	{
		Entity Entity { get; }

		EntityType EntityType { get; }

		int EntityId { get; }

		int Damage { get; }

		bool IsCritical { get; }

		string EffectId { get; }

		EffectType EffectType { get; }

		bool IsEffectAdded { get; set; }
	}
}

using UnityEngine;

namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// Anything that has health points and can be a target of a hit.
	/// </summary>
	public interface IHpOwner
	{
		int Hp { get; }

		int HpMax { get; }

		Vector2 Position { get; }

		bool Alive { get; }

		bool ValidTarget { get; }

		EntityType EntityType { get; }

		Entity Entity { get; }

		string Name { get; }

		bool GetHit(IHit theHit);
	}
}

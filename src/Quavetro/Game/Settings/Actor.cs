using System;
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Actors;
using Quavetro.Game.Items;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A hero class of the balance (its id is the ActorClass name): speeds,
	/// ranges, rates, stun ability, start money and items, characteristics,
	/// animation sounds, levels and skill levels.
	/// </summary>
	public class Actor : Entity, IOwnerId<string>, IComparable<Actor>
	{
		public const string InvalidId = "NULL";

		private string mId = InvalidId;

		private readonly EntityLevels<ActorLevel> mLevels = new EntityLevels<ActorLevel>();

		private readonly Engine.Storage.Collections.List<ActorSkillLevel> mSkillLevels = new Engine.Storage.Collections.List<ActorSkillLevel>(true);

		public readonly StringIdList<AnimationSound> AnimationSounds = new StringIdList<AnimationSound>(true);

		public ItemSet StartItems = new ItemSet();

		#region Values

		public float AnimSpeed = 1.0f;

		public int WalkSpeed = 200;

		public int RunSpeed = 400;

		public int WalkOnWindSpeed = 100;

		public int WalkProudSpeed = 150;

		public int WalkHurtSpeed = 100;

		public float StaminaRestDelay = 1.0f;

		public int StartMoney;

		public RangeF VisibleRange = new RangeF(0.0f, 10.0f);

		public RangeF AttackRange = new RangeF(0.0f, 1.0f);

		public RangeF FellingRange = new RangeF(0.0f, 1.0f);

		public RangeF MiningRange = new RangeF(0.0f, 1.0f);

		public RangeF CollectRange = new RangeF(0.0f, 1.0f);

		public float StaminaFlowRate = 1.0f;

		public float DungeonDamageRate;

		public float HungerDamageRate;

		public float RunSatietyRate;

		public float AttackSatietyRate;

		public float DigSatietyRate;

		/// <summary>
		/// Chance (%) that a hit stuns.
		/// </summary>
		public int StunChance;

		public float StunRange;

		/// <summary>
		/// Seconds.
		/// </summary>
		public float StunDuration;

		/// <summary>
		/// Seconds.
		/// </summary>
		public float StunCooldown;

		#endregion

		public Actor() : base(Rpgs.EntityType.Actor)
		{
		}

		#region Identity

		string IOwnerId<string>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public string Id
		{
			get { return mId; }
		}

		public int CompareTo(Actor theOther)
		{
			if (theOther == null)
			{
				return 1;
			}
			return string.Compare(mId, theOther.mId, StringComparison.Ordinal);
		}

		#endregion

		#region Levels

		public EntityLevels<ActorLevel> Levels
		{
			get { return mLevels; }
		}

		public Engine.Storage.Collections.List<ActorSkillLevel> SkillLevels
		{
			get { return mSkillLevels; }
		}

		/// <summary>
		/// The hero level reached with theSkillPoints (the sum of the skill levels):
		/// the number of levels whose Experience it attains.
		/// </summary>
		public int GetLevel(int theSkillPoints)
		{
			int aLevel = 0;
			for (int i = 0; i < mLevels.Count; ++i)
			{
				if (theSkillPoints < mLevels[i].Experience)
				{
					break;
				}
				aLevel = i + 1;
			}
			return aLevel;
		}

		/// <summary>
		/// The level of a skill that has theExperience: the number of skill
		/// levels whose experience for this skill it attains.
		/// </summary>
		public int GetSkillLevel(SkillType theType, int theExperience)
		{
			int aLevel = 0;
			for (int i = 0; i < mSkillLevels.Count; ++i)
			{
				if (theExperience < mSkillLevels[i][theType])
				{
					break;
				}
				aLevel = i + 1;
			}
			return aLevel;
		}

		#endregion

		#region IResettable

		public override void Expose()
		{
			base.Expose();
			((IChild)mLevels).Parent = this;
			mLevels.Expose();
		}

		public override void Dispose()
		{
			mLevels.Dispose();
			((IChild)mLevels).Parent = null;
			base.Dispose();
		}

		#endregion

		#region DataBlock

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			reader.TryRead(out mId);
			reader.TryRead(out AnimSpeed);
			reader.TryRead(out WalkSpeed);
			reader.TryRead(out RunSpeed);
			reader.TryRead(out WalkOnWindSpeed);
			reader.TryRead(out WalkProudSpeed);
			reader.TryRead(out WalkHurtSpeed);
			reader.TryRead(out StaminaRestDelay);
			reader.TryRead(out StartMoney);
			reader.TryRead(out VisibleRange);
			reader.TryRead(out AttackRange);
			reader.TryRead(out FellingRange);
			reader.TryRead(out MiningRange);
			reader.TryRead(out CollectRange);
			reader.TryRead(out StaminaFlowRate);
			reader.TryRead(out DungeonDamageRate);
			reader.TryRead(out HungerDamageRate);
			reader.TryRead(out RunSatietyRate);
			reader.TryRead(out AttackSatietyRate);
			reader.TryRead(out DigSatietyRate);
			reader.TryRead(out StunChance);
			reader.TryRead(out StunRange);
			reader.TryRead(out StunDuration);
			reader.TryRead(out StunCooldown);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mId);
			writer.Write(AnimSpeed);
			writer.Write(WalkSpeed);
			writer.Write(RunSpeed);
			writer.Write(WalkOnWindSpeed);
			writer.Write(WalkProudSpeed);
			writer.Write(WalkHurtSpeed);
			writer.Write(StaminaRestDelay);
			writer.Write(StartMoney);
			writer.Write(VisibleRange);
			writer.Write(AttackRange);
			writer.Write(FellingRange);
			writer.Write(MiningRange);
			writer.Write(CollectRange);
			writer.Write(StaminaFlowRate);
			writer.Write(DungeonDamageRate);
			writer.Write(HungerDamageRate);
			writer.Write(RunSatietyRate);
			writer.Write(AttackSatietyRate);
			writer.Write(DigSatietyRate);
			writer.Write(StunChance);
			writer.Write(StunRange);
			writer.Write(StunDuration);
			writer.Write(StunCooldown);
		}

		/// <summary>
		/// The actor's block, its characteristics (Entity), then its start
		/// items, animation sounds, levels and skill levels.
		/// </summary>
		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
			StartItems.Load(theReader);
			AnimationSounds.Load(theReader);
			mLevels.Load(theReader);
			mSkillLevels.Load(theReader);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			StartItems.Save(theWriter);
			AnimationSounds.Save(theWriter);
			mLevels.Save(theWriter);
			mSkillLevels.Save(theWriter);
		}

		#endregion
	}
}

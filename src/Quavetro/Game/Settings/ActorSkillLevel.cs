using Engine.Storage;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A skill level of a hero class: for each skill, the experience it takes
	/// to reach this level.
	/// </summary>
	public class ActorSkillLevel : DataBlock
	{
		private readonly int[] mExperiences = new int[(int)SkillType.Count];

		public int Count
		{
			get { return mExperiences.Length; }
		}

		public int this[int theIndex]
		{
			get { return mExperiences[theIndex]; }
			set { mExperiences[theIndex] = value; }
		}

		public int this[SkillType theType]
		{
			get { return mExperiences[(int)theType]; }
			set { mExperiences[(int)theType] = value; }
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			reader.TryRead(mExperiences);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.WriteArray(mExperiences);
		}
	}
}

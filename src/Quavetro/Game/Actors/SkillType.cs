/*
 * Skill kinds; None is -1, so Miner is 0 and Count is 8, the number of real skills.
 */
namespace Quavetro.Game.Actors
{
    public enum SkillType
    {
        None = -1,
        Miner,
        Craftsman,
        Alchemist,
        Woodcutter,
        Cook,
        Warrior,
        Hunter,
        Farmer,
        Count,
        COUNT = Count
    }

}

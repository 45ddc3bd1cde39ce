/*
 * Holds the settings of one creature type and moves them to and from storage. ReadData and
 * WriteData carry the flat fields in one fixed order. Load and Save carry, after the base data,
 * the per-level characteristics, loot chances, and the animation sound and effect lists keyed by
 * animation name. Expose and Dispose attach and detach the level list with this creature as its
 * parent. Instances sort by Id, and GetClass sorts creature types into broader classes.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.IO;
  using Engine.Common;
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Quavetro.Game.Actors;
  using Quavetro.Game.Items;
  using Quavetro.Game.Rpgs;
  using UnityEngine;

  /// <summary>
  ///   Описание существа. Используется для построение модели существа на
  ///   локации.
  /// </summary>
  public class Creature : Entity, IOwnerId<string>, IComparable<Creature>
  {
    /// <summary>
    /// Indexed from zero, so GetLevel(0) returns the first level.
    /// </summary>
    private readonly EntityLevels<CreatureLevel> mLevels = new EntityLevels<CreatureLevel>();

    public readonly List<ItemChanceLevel> LootItems = new List<ItemChanceLevel>(true);

    public readonly StringIdList<AnimationSound> AnimationSounds = new StringIdList<AnimationSound>(true);

    public readonly StringIdList<AnimationEffect> AnimationEffects = new StringIdList<AnimationEffect>(true);

    #region [.properties.]

    #region [.identities.]

    public CreatureBehaviours Behaviour;

    public CreatureType CreatureType;

    public bool Boss;

    public bool Npc;
    #endregion

    #region [.service.]

    #region [._id.]

    /// <summary>
    /// Stays InvalidId until ReadData or the IOwnerId setter assigns it; the public Id property has
    /// no setter.
    /// </summary>
    private string mId = InvalidId;

    string IOwnerId<string>.Id
    {
      get { return mId; }
      set { mId = value; }
    }

    /// <summary>
    /// Marks an id that was never assigned; the same text is the AiType default.
    /// </summary>
    public const string InvalidId = "NULL";

    public string Id {
      get { return mId; }
    }
    #endregion
    #endregion

    public int LevelCount {
      get { return mLevels.Count; }
    }

    public EntityLevels<CreatureLevel> Levels {
      get { return mLevels; }
    }

    public string NameId = "default";

    public string PrefabName = "prefabName";

    public string AiType = "NULL";

    public int WalkSpeed = 1;

    public int RunSpeed = 1;

    public bool DroughtResistant = true;

    public SkillType ExpType = SkillType.Warrior;

    /// <summary>
    /// Опыт, который получает игрок, после убийства существа. Это
    /// максимальный и минимальный опыт, из которых быдет рассчитан и начислен
    /// игроку фактический, в зависимости от разницы уровней между игроком и
    /// существом.
    /// </summary>
    public RangeI Exp = default(RangeI);

    /// <summary>
    /// Дополнительное вознаграждение, получаемое после убийства этого
    /// существа.
    /// </summary>
    public RangeI Gold = default(RangeI);

    /// <summary>
    /// Дистанция, в пределах которой существо ищет цель для атаки. Если
    /// расстояние до цели превышает это значение, то цель считается для
    /// существа невидимой.
    /// </summary>
    public float VisibleRange = 1.0f;

    /// <summary>
    /// Дoистанция, с которой существо может атаковать цель. Результат
    /// зависит от разницы между расстоянием и этой велечиной. Если оно
    /// находится в пределах допустимого расстояния, то результат 0, иначе,
    /// разница между расстоянием до цели и этой велечины.
    /// </summary>
    public float AttackDistance = 1.0f;

    /// <summary>
    /// Длительность преследования цели.
    /// </summary>
    public float PursuitDuration = 8.0f;

    public float HpRegenerationDeleay = 1.0f;

    public float HpRegenerationSpeed = 10.0f;

    /// <summary>
    /// Длительность серии непрерывных ударов.
    /// </summary>
    public RangeI BlowSeriesDuration = new RangeI();

    /// <summary>
    /// Длительность паузы между двумя серями ударов.
    /// </summary>
    public int BlowPauseDuration = 1;
    #endregion

    public Creature() : base(EntityType.Creature) { }

    /// <summary>
    /// The parent link is set before Levels.Expose runs, so the level list already has its owner
    /// during that call.
    /// </summary>
    public override void Expose()
    {
      base.Expose();
      ((IChild)Levels).Parent = this;
      Levels.Expose();
    }

    /// <summary>
    /// Teardown runs in reverse order to Expose: levels are disposed first, then unlinked, then the
    /// base is disposed.
    /// </summary>
    public override void Dispose()
    {
      Levels.Dispose();
      ((IChild)Levels).Parent = null;
      base.Dispose();
    }

    /// <summary>
    /// The sections are read in the order Save writes them: base, levels, loot, sounds, effects. A
    /// change to one method without the other misaligns every later section.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      mLevels.Load(theReader);
      LootItems.Load(theReader);
      AnimationSounds.Load(theReader);
      AnimationEffects.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      mLevels.Save(theWriter);
      LootItems.Save(theWriter);
      AnimationSounds.Save(theWriter);
      AnimationEffects.Save(theWriter);
    }

    /// <summary>
    /// Each TryRead matches the WriteData call at the same position, so a new field must be added
    /// at the same place in both methods.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      reader.TryRead(out mId);
      reader.TryReadEnum(out CreatureType);
      reader.TryRead(out PrefabName);
      reader.TryRead(out NameId);
      reader.TryRead(out AiType);
      reader.TryReadEnum(out ExpType);
      reader.TryRead(out Exp);
      reader.TryRead(out Gold);
      reader.TryRead(out VisibleRange);
      reader.TryRead(out WalkSpeed);
      reader.TryRead(out RunSpeed);
      reader.TryReadEnum(out Behaviour);
      reader.TryRead(out AttackDistance);
      reader.TryRead(out PursuitDuration);
      reader.TryRead(out BlowSeriesDuration);
      reader.TryRead(out HpRegenerationDeleay);
      reader.TryRead(out HpRegenerationSpeed);
      reader.TryRead(out Npc);
      reader.TryRead(out Boss);
      reader.TryRead(out DroughtResistant);
      reader.TryRead(out BlowPauseDuration);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(mId);
      writer.Write(CreatureType);
      writer.Write(PrefabName);
      writer.Write(NameId);
      writer.Write(AiType);
      writer.Write(ExpType);
      writer.Write(Exp);
      writer.Write(Gold);
      writer.Write(VisibleRange);
      writer.Write(WalkSpeed);
      writer.Write(RunSpeed);
      writer.Write(Behaviour);
      writer.Write(AttackDistance);
      writer.Write(PursuitDuration);
      writer.Write(BlowSeriesDuration);
      writer.Write(HpRegenerationDeleay);
      writer.Write(HpRegenerationSpeed);
      writer.Write(Npc);
      writer.Write(Boss);
      writer.Write(DroughtResistant);
      writer.Write(BlowPauseDuration);
    }

    /// <summary>
    /// Case-sensitive invariant-culture order of ids; obj.mId is read directly, so a null obj
    /// throws.
    /// </summary>
    public int CompareTo(Creature obj) { return String.Compare(mId, obj.mId, StringComparison.InvariantCulture); }

    /// <summary>
    /// Returns null instead of throwing; with three levels, GetLevel(2) gives the last one, while
    /// GetLevel(3) and GetLevel(-1) give null.
    /// </summary>
    public CreatureLevel GetLevel(int theLevel)
    {
      if (theLevel < 0 || theLevel >= mLevels.Count)
        return null;
      return mLevels[theLevel];
    }
    #region [.animation sound.]

    public AnimationSound GetAnimationSound(string theAnimationName) { return AnimationSounds.Get(theAnimationName); }
    #endregion
    #region [.animation effect.]

    public AnimationEffect GetAmimationEffect(string theAnimationName) { return AnimationEffects.Get(theAnimationName); }
    #endregion

    /// <summary>
    /// Priest, Other and any type without a case all map to CreatureClass.Other, so a newly added
    /// CreatureType is Other until it gets a case here.
    /// </summary>
    public static CreatureClass GetClass(CreatureType theType)
    {
      switch (theType) {
        case CreatureType.Bear:
        case CreatureType.Wolf:
        case CreatureType.Boar:
        case CreatureType.Bizon:
        case CreatureType.Rabbit:
        case CreatureType.Hedgehog:
        case CreatureType.Chicken:
        case CreatureType.Sheep:
        case CreatureType.Rat:
          return CreatureClass.Animal;
        case CreatureType.Troll:
        case CreatureType.Yotun:
          return CreatureClass.Ogroid;
        case CreatureType.Spider:
          return CreatureClass.Insectoid;
        case CreatureType.Skeleton:
        case CreatureType.Zombie:
          return CreatureClass.Undead;
        case CreatureType.Priest:
        case CreatureType.Other:
          return CreatureClass.Other;
        default:
          return CreatureClass.Other;
      }
    }
  }
}

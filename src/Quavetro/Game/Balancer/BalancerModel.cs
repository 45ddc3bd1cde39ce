/*
 * Holds a balancing session's state as plain data: bot and mob setup choices, per-skill levels,
 * equipment and effects keyed by integer, the lists of bots and troops with the current one of
 * each, and run flags. Most members are UniRx reactive properties or collections, so subscribers
 * hear of changed values or contents; the classes contain no logic.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Fauna;
using Quavetro.Game.Items;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;
using Troop = Quavetro.Game.Fauna.Troop;
using System.Collections.Generic;
using UniRx;


namespace Quavetro.Game.Balancer
{
    public class BotSetting
    {
        public Land Land;
        public ActorClass Class;
        public int Level = 1;
    }

    public class MobSetting
    {
        public int Level = 1;
        public string Id = "ID_2001";
    }

    public class BalanacerModel
    {
        public Dictionary<SkillType, int> ActorLevel { get; set; } = new Dictionary<SkillType, int>();
        public Dictionary<int, ItemPack> ActorEquip = new Dictionary<int, ItemPack>();
        public Dictionary<int, Effect> ActorEffects = new Dictionary<int, Effect>();

        public ReactiveCollection<BotPlayer> Bots = new ReactiveCollection<BotPlayer>();
        public ReactiveCollection<Troop> Mobs = new ReactiveCollection<Troop>();

        public ReactiveProperty<BotPlayer> CurrentPlayer = new ReactiveProperty<BotPlayer>();
        public ReactiveProperty<Troop> CurrentMob = new ReactiveProperty<Troop>();

        public ReactiveProperty<bool> Started = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> Finished = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Starts with a default setting instance, so Value is not null until something assigns
        /// null.
        /// </summary>
        public ReactiveProperty<BotSetting> BotSetting = new ReactiveProperty<BotSetting>(new BotSetting());
        public ReactiveProperty<MobSetting> MobSetting = new ReactiveProperty<MobSetting>(new MobSetting());
        public ReactiveProperty<bool> CommitChange = new ReactiveProperty<bool>(false);
        /// <summary>
        /// A plain field rather than a reactive property, so changing it notifies no subscriber.
        /// </summary>
        public float GameSpeed = 1;

        public float Time { get; internal set; }
        public Quavetro.Game.Settings.Actor Actor { get; set; }
        public Quavetro.Game.Settings.Creature Creature { get; set; }
        public int CreatureLevel { get; set; }
    }
}

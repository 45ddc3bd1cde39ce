/*
 * Builds the balancer's setup screen and its result report in Unity UI. Start resolves the model,
 * balance data, localization and action statistics from the container. It wires the start button
 * and the game-speed field to the model, then fills the left panel with actor choices and the
 * right panel with creature choices. Picking an actor, creature, level or skill destroys the rows
 * tracked in the four GameObject lists and builds new ones cloned from the serialized templates;
 * most inputs write edits straight back into the chosen settings objects or into the model's level
 * and equipment maps. When Started turns false while Finished is set, RenderResult summarises the
 * recorded Hit, Die and session events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavetro.Game.Actors;
using Quavetro.Game.Balancer;
using Quavetro.Game.Items;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Entity = Quavetro.Game.Rpgs.Entity;
using Characteristic = Quavetro.Game.Settings.Characteristic;
using Effect = Quavetro.Game.Settings.Effect;
using Actor = Quavetro.Game.Settings.Actor;

public class BalancerPresenter: MonoBehaviour
{
    
    /// <summary>
    /// Setup panel: hidden while Started is true and shown again when it turns false.
    /// </summary>
    [SerializeField]
    GameObject panel;

    [SerializeField]
    GameObject leftPanel;

    [SerializeField]
    GameObject resultPanel;

    /// <summary>
    /// Receives the creature dropdown and the creature's rows, while leftPanel receives the
    /// actor's.
    /// </summary>
    [SerializeField]
    GameObject rigthPanel;

    [SerializeField]
    Button startButton;

    [SerializeField]
    Text resultText;

    [SerializeField]
    Text timer;
    
    /// <summary>
    /// Each label, input, dropdown and row is an Instantiate clone of one of these templates.
    /// </summary>
    [SerializeField]
    InputField inputTemplate;
    
    [SerializeField]
    Text textTemplate;
    
    [SerializeField]
    Dropdown drowpTemplate;

    [SerializeField]
    Button buttonTemplate;

    [SerializeField]
    LayoutGroup itemsLayoutTemplate;

    /// <summary>
    /// Starts out showing model.GameSpeed and writes each parsable edit back to it.
    /// </summary>
    [SerializeField] private InputField gameSpeed;


    private BalanacerModel model;
    private GameBalance gameBalance;
    private ILocalization localizer;
    private RawActionStatistic statistic;

    /// <summary>
    /// Rows for the current creature, destroyed and cleared when another creature is picked.
    /// </summary>
    List<GameObject> mobChrList = new List<GameObject>();
    /// <summary>
    /// Rows for the selected creature level, rebuilt on each level pick and on each creature pick.
    /// </summary>
    List<GameObject> mobLevelList = new List<GameObject>();
    /// <summary>
    /// Actor rows, including item slots and skill dropdowns, rebuilt when another actor is picked.
    /// </summary>
    List<GameObject> actorChrList = new List<GameObject>();
    /// <summary>
    /// Rows for the level derived from the skill choices, rebuilt on every skill change.
    /// </summary>
    List<GameObject> actorLevelList = new List<GameObject>();

    void Start()
    {
        model = DContainer.Resolve<BalanacerModel>();
        gameBalance = DContainer.Resolve<GameBalance>();
        localizer = DContainer.Resolve<ILocalization>();
        statistic = DContainer.Resolve<RawActionStatistic>();

        // Hides the setup panel while a session runs; when it stops, results are drawn, though
        // RenderResult returns early unless Finished is true.
        model.Started.Subscribe(value =>
        {
            panel.SetActive(!value);

            if(!value)
                RenderResult(resultText);
        }).AddTo(this);


        startButton.OnClickAsObservable()
            .Subscribe(_ => model.Started.Value = true)
            .AddTo(this);
        
        // Set before the change subscription so the field first mirrors the model's value.
        gameSpeed.text = model.GameSpeed.ToString();

        gameSpeed.OnValueChangedAsObservable()
            .Subscribe(x =>
            {
                // Text that does not parse, such as a lone "-" while typing, leaves GameSpeed at
                // its last good value.
                if (Single.TryParse(x, out float r))
                    model.GameSpeed = r;
            })
            .AddTo(this);

        // Runs the Started subscriber once with the current value, so panel visibility and result
        // text match the model even though the value did not change.
        model.Started.SetValueAndForceNotify(model.Started.Value);

        RenderActorChoose(gameBalance.Actors, leftPanel.transform);
        RenderMobChoose(gameBalance.Creatures, rigthPanel.transform);
        
        RenderResult(resultText);
        
    }

    private void RenderResult(Text resultText)
    {
        // Nothing is drawn until the model reports the session finished.
        if (!model.Finished.Value)
            return;


        resultText.text = string.Empty;

        // Flattens every Hit record into initiator, target and hit payload, so the per-side totals
        // below can filter by initiator.
        var result = statistic.Get("Hit").Select(x =>
            new { initiator = (Entity)x.Initiator, who = (Entity) x.Object, hit = (Hit) x.RawData}).ToList();

        var dead = statistic.Get("Die").Select(x =>
            new { who = (Entity)x.Object }).ToList();

        // Expects at least one StartSession and one StopSession record; the first of each gives
        // the duration shown.
        var startTime = statistic.Get("StartSession").Select(x=>(DateTime)x.Object).First();
        var endTime = statistic.Get("StopSession").Select(x=>(DateTime)x.Object).First();

        resultText.text = $" Time: {endTime - startTime} \n";

        // First side: the initiator of the earliest hit made by an actor.
        var first = result.FirstOrDefault(x => x.initiator.EntityType == EntityType.Actor);

        // Second side: the earliest hit from any other initiator, or from any non-null initiator
        // when no actor hit exists; a side with no matching hit stays null and is skipped below.
        var second = result.FirstOrDefault(x => first == null ? x.initiator != null : x.initiator != first.initiator);

        foreach (var item in new[]{first, second})
        {
            if(item == null)
                continue;

            var initiator = item.initiator;
            // Splits hits into those this entity dealt and all hits dealt by anyone else. E.g.
            // actor hits of 10 and 20 (critical) against one creature hit of 5 give the actor Hits
            // 2, Normal 10, Critical 20, Total 30 and Damage taken 5.
            var initByInit = result.Where(x => x.initiator == initiator).ToList();
            var whoByInit = result.Where(x => x.initiator != initiator).ToList();

            
            // Actors are named by Id and creatures by prefab name.
            var initiatorName = initiator.EntityType == EntityType.Actor ? ((Actor) initiator.EntityData).Id : ((Creature)initiator.EntityData).PrefabName ;

            resultText.text += $" Name: {initiatorName} \n";
            // A side counts as a winner when no Die record names it.
            resultText.text += $" Win: {!dead.Any(x=>x.who == initiator)} \n";
            resultText.text += $" Hits: {initByInit.Count} \n";
            resultText.text += $" Normal Damage: {initByInit.Where(x => x.hit.Critical == false).Sum(x => x.hit.Damage)} \n";
            resultText.text += $" Critical Hits: {initByInit.Where(x => x.hit.Critical).Count()} \n";
            resultText.text += $" Critical Damage: {initByInit.Where(x => x.hit.Critical).Sum(x => x.hit.Damage)} \n";
            // Only hits whose effect type is neither Common nor None count as added effects.
            resultText.text += $" Effects Added: {initByInit.Where(x => x.hit.EffectType != EffectType.Common && x.hit.EffectType != EffectType.None).Count()} \n";
            resultText.text += $" Total Damage: {initByInit.Sum(x => x.hit.Damage)} \n";
            resultText.text += $" Damage taken : {whoByInit.Sum(x => x.hit.Damage)} \n";

            if (initiator.EntityType == EntityType.Creature)
            {
                var creature = (Creature) initiator.EntityData;
                var lootSet = creature.LootItems;

                // A loot drop is simulated for the creature side only.
                var rareDropFilter = DropItemsFilters.CreateRareFilter(gameBalance);
                var levelFilter = DropItemsFilters.CreateFilterByLevel();

                // An entry drops when it passes the level filter for model.CreatureLevel, then an
                // integer roll from Random.Range(1, 100), which yields 1 to 99, no greater than
                // its Chance, then the rare filter. E.g. Chance 30 passes on rolls 1 to 30; the
                // rare filter runs only after the roll passes.
                var loot = lootSet.Where(l =>
                    levelFilter(l, model.CreatureLevel) 
                    && Random.Range(1, 100) <= l.Chance
                    && rareDropFilter(l)
                    );

                // The query is lazy, so the rolls happen here, once per entry; each drop adds a
                // tab, its id, a colon and its localized name, each on its own line.
                resultText.text += $" Drop : {loot.Aggregate("\n",(x,y) => x + "\t" + y.ItemId + ":" + localizer.Get(Item.GetItemNameId(y.ItemId)) + "\n")}";

            }
            resultText.text += "================================\n";

        }
    }

    void Update()
    {
        if(model == null)
            return;
    }

    void RenderMobChoose(CreatureSettings creatures, Transform parent)
    {
        // The dropdown lists "PrefabName:Id" in creature order, so the selected index x maps
        // straight back to creatures[x].
        var carch = CreateGroup(parent);
        CreateLabel("Type:", carch.transform);


        CreateDropDownList(
            creatures.Select(x=>x.PrefabName + ":" + x.Id).ToList(),
            0, 
            x => OnMobLoaded(creatures[x], parent), 
            carch.transform);
    }

    void OnMobLoaded(Creature creature, Transform parent)
    {
        // The model refers to the picked creature object itself, so every edit below changes that
        // object in place.
        model.Creature = creature;

        // Unity's Destroy takes effect at the end of the frame; the lists are cleared at once so
        // they track only the new rows.
        foreach (var item in mobChrList)
        {
            Destroy(item);
        }
        
        mobChrList.Clear();

        foreach (var item in mobLevelList)
        {
            Destroy(item);
        }
        mobLevelList.Clear();
        // Reset to 0 to match the level dropdown's first option.
        model.CreatureLevel = 0;
        
        // These four rows are read-only labels.
        mobChrList.Add(CreateLabel("CreatureType = " + creature.CreatureType, parent).gameObject);

        mobChrList.Add(CreateLabel("AiType = " + creature.AiType, parent).gameObject);
        mobChrList.Add(CreateLabel("Name Id = " + creature.NameId, parent).gameObject);
        mobChrList.Add(CreateLabel("Is Boss = " + creature.Boss, parent).gameObject);
        
        // Each of these rows converts its text to the field's type and assigns it to the creature
        // through the setter lambda.
        mobChrList.Add(CreateLabelWithInput("Attack distance(px/100)", creature.AttackDistance, v=> creature.AttackDistance = v, parent).Item1);
        mobChrList.Add(CreateLabelWithInput("Walk Speed (px)", creature.WalkSpeed, v=> creature.WalkSpeed = v, parent).Item1);
        mobChrList.Add(CreateLabelWithInput("Run Speed (px)", creature.RunSpeed, v=> creature.RunSpeed = v, parent).Item1);
        mobChrList.Add(CreateLabelWithInput("Min blow series", creature.BlowSeriesDuration.Min, v=> creature.BlowSeriesDuration.Min = v, parent).Item1);
        mobChrList.Add(CreateLabelWithInput("Max blow series", creature.BlowSeriesDuration.Max, v=> creature.BlowSeriesDuration.Max = v, parent).Item1);
        mobChrList.Add(CreateLabelWithInput("Blow pause duration", creature.BlowPauseDuration, v=> creature.BlowPauseDuration = v, parent).Item1);
        

        if (creature.Description != null)
        {

            // One row per described characteristic that has data: Float descriptors are read and
            // written as float, every other value type as int.
            for (var i= 0; i < creature.Description.Count; ++i)
            {
                var entityDsc = creature.Description[i];

                if(entityDsc.Data == null)
                    continue;

                var type = entityDsc.Type.ToString();
                type = type + " [" + Characteristic.GetUomText(entityDsc.Data.Uom) + "]";

                var group = CreateGroup(parent).transform;

                CreateLabel(type, group);

                if (entityDsc.Data.ValueType == CharValueType.Float)
                {
                    creature.TryGetValue(entityDsc.Id, out float fl);
                    var input = CreateInput(fl, group);

                    input.onValueChanged.RemoveAllListeners();
                    input.onValueChanged.AddListener(value =>
                    {
                        creature.SetValue(entityDsc.Id, float.Parse(value));
                    });
                }
                else
                {
                    creature.TryGetValue(entityDsc.Id, out int n);
                    var input = CreateInput(n, group);

                    input.onValueChanged.RemoveAllListeners();
                    input.onValueChanged.AddListener(value =>
                    {
                        creature.SetValue(entityDsc.Id, int.Parse(value));
                    });
                }

                mobChrList.Add(group.gameObject);
            }
        }

        if (creature.Levels.Count > 0)
        {
            var groupLevel = CreateGroup(parent);
            CreateLabel("Level:", groupLevel.transform);

            CreateDropDownList(Enumerable.Range(1, creature.Levels.Count).Select(x => x.ToString()).ToList(), 0, x =>
            {
                // New level rows go directly after the Level group, one sibling slot further each,
                // so they sit under the dropdown rather than at the panel's end; e.g. a group at
                // index 12 puts rows at 13, 14 and so on.
                var listNumber = groupLevel.transform.GetSiblingIndex();
                // The dropdown index is stored as-is: option "1" gives level 0 and reads
                // creature.Levels[0].
                model.CreatureLevel = x;
                
                foreach (var item in mobLevelList)
                {
                    Destroy(item);
                }
                mobLevelList.Clear();

                var list = creature.Levels[x];

                // Only characteristics with data get a row; Float and Int get an editable input,
                // and any other value type gets only its label.
                foreach (var charstate in list.Where(a => a.Data != null))
                {
                    ++listNumber;
                    var group = CreateGroup(parent).transform;
                    group.SetSiblingIndex(listNumber);
                    var label = charstate.Type + " [" + charstate.Uom + "]";
                    CreateLabel(label, group);
                    if (charstate.Data.ValueType == CharValueType.Float)
                    {
                        var input = CreateInput(charstate.FloatValue, group);

                        input.onValueChanged.RemoveAllListeners();
                        input.onValueChanged.AddListener(value =>
                        {
                            charstate.FloatValue = float.Parse(value);
                        });
                    }
                    else if (charstate.Data.ValueType == CharValueType.Int)
                    {
                        var input = CreateInput(charstate.IntValue, group);

                        input.onValueChanged.RemoveAllListeners();
                        input.onValueChanged.AddListener(value =>
                        {
                            charstate.IntValue = int.Parse(value);
                        });
                    }

                    mobLevelList.Add(group.gameObject);
                }

            }, groupLevel.transform);

            // Tracked with the creature rows so the next creature pick removes the level dropdown
            // too.
            mobChrList.Add(groupLevel.gameObject);
        }

            var lootLabel = CreateLabel("Loot:", parent.transform);
            mobChrList.Add(lootLabel.gameObject);

            // These loot inputs have no listeners; they only display ItemId, ItemCount, Chance and
            // Level.
            foreach (var item in creature.LootItems)
            {
                var group = CreateGroup(parent).transform;
                CreateInput(item.ItemId, group); 
                CreateInput(item.ItemCount, group);
                CreateInput(item.Chance, group);
                CreateInput(item.Level, group);
                
                mobChrList.Add(group.gameObject);
            }
    }

    void RenderActorChoose(ActorSettings actors, Transform parent)
    {

        // The dropdown lists actor ids in order, so index x maps back to actors[x].
        var pg = CreateGroup(parent);
        CreateLabel("Type:", pg.transform);

        

        CreateDropDownList(
            actors.Select(x=>x.Id).ToList(), 
            0, 
            x => OnActorLoaded(actors[x], parent),
            pg.transform);
    }

    void OnActorLoaded(Actor actor, Transform parent)
    {

        // As with creatures, edits below change this actor object in place.
        model.Actor = actor;

        foreach (var item in actorChrList)
            Destroy(item);

        foreach (var item in actorLevelList)
            Destroy(item);
        
        actorChrList.Clear();
        actorLevelList.Clear();
        // The equip and level maps are emptied together with the rows, because their keys belong
        // to the slots and dropdowns being destroyed.
        model.ActorEquip.Clear();
        model.ActorLevel.Clear();

        if (actor.Description != null)
        {
            
            for (var i= 0; i < actor.Description.Count; ++i)
            {
                var entityDsc = actor.Description[i];

                if(entityDsc.Data == null)
                    continue;

                var type = entityDsc.Type.ToString();
                type = type + " [" + Characteristic.GetUomText(entityDsc.Data.Uom) + "]";

                var group = CreateGroup(parent).transform;

                CreateLabel(type, group);

                if (entityDsc.Data.ValueType == CharValueType.Float)
                {
                    actor.TryGetValue(entityDsc.Id, out float fl);
                    var input = CreateInput(fl, group);

                    input.onValueChanged.RemoveAllListeners();
                    input.onValueChanged.AddListener(value =>
                    {
                        actor.SetValue(entityDsc.Id, float.Parse(value));
                    });
                }
                else
                {
                    actor.TryGetValue(entityDsc.Id, out int n);
                    var input = CreateInput(n, group);

                    input.onValueChanged.RemoveAllListeners();
                    input.onValueChanged.AddListener(value =>
                    {
                        actor.SetValue(entityDsc.Id, int.Parse(value));
                    });
                }

                actorChrList.Add(group.gameObject);
            }

        }
        
        // Each slot takes a typed item id; armor slots show a name only for items of their
        // ArmorType, while weapon and effect slots accept any item.
        CreateItemSlot<Weapon>("Weapon:", string.Empty, gameBalance.Weapons, x=>true, parent);


        CreateItemSlot<Armor>("Armor Belt:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Belt, parent);
        
        CreateItemSlot<Armor>("Armor Bracers:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Bracers, parent);
        
        CreateItemSlot<Armor>("Armor Breasplate:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Breasplate, parent);
        
        CreateItemSlot<Armor>("Armor Cuisse:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Cuisse, parent);
        
        CreateItemSlot<Armor>("Armor Hemlet:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Hemlet, parent);
        
        CreateItemSlot<Armor>("Armor Leggings:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Leggings, parent);
        
        CreateItemSlot<Armor>("Armor Scapular:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Scapular, parent);
        
        CreateItemSlot<Armor>("Armor Shield:", string.Empty, gameBalance.Armors, 
            x=>x.Type == ArmorType.Shield, parent);

        
        CreateItemSlot<Effect>("Effect 1:", string.Empty, gameBalance.Effects,  
            x=>true, parent);
        
        CreateItemSlot<Effect>("Effect 2:", string.Empty, gameBalance.Effects, 
            x=>true, parent);
        
        CreateItemSlot<Effect>("Effect 3:", string.Empty, gameBalance.Effects, 
            x=>true, parent);
        
        CreateItemSlot<Effect>("Effect 4:", string.Empty, gameBalance.Effects, 
            x=>true, parent);

        // Replaces the actor's start items with a new, empty ItemSet.
        actor.StartItems = new ItemSet();

        // GetNames and GetValues list members in the same order, so index i pairs each name with
        // its value.
        var names = Enum.GetNames(typeof(SkillType));
        var vals = Enum.GetValues(typeof(SkillType));
        for (var i = 0; i < names.Length; ++i)
        {
            var name = names[i];
            var val = vals.GetValue(i);
            var typeVal = (SkillType) val;

            // Count and None are skipped because they get no skill dropdown.
            if(typeVal == SkillType.Count || typeVal == SkillType.None)
                continue;

            // Each skill gets 11 options, "1" to "11"; every change recomputes the level rows from
            // all skill choices.
            var dropDown = DrawSkillsDropDownList(actor, name, (int) val, 11, parent
                , () => OnSkillChange(actor, parent, actorLevelList));
            actorChrList.Add(dropDown);
        }

    }


    private void OnSkillChange(Actor actor, Transform parent, List<GameObject> actorLevelList)
    {
        foreach (var item in actorLevelList)
            Destroy(item);

        actorLevelList.Clear();

        // The level is the sum of the stored dropdown indices; e.g. two skills set to "3" and "2"
        // store 2 and 1, giving level 3 and reading actor.Levels[3].
        int state = model.ActorLevel.Sum(x => x.Value);
        
        // The header row is appended at the parent's end, and the characteristic rows are inserted
        // right after it.
        var szGroup = CreateGroup(parent);
        CreateLabel("Level:", szGroup.transform);
        CreateLabel(state.ToString(), szGroup.transform);
        var szSiblingIndex = szGroup.transform.GetSiblingIndex();
        var list = actor.Levels[state];

        foreach (var charstate in list.Where(a=>a.Data !=null))
        {
            ++szSiblingIndex;
            var group = CreateGroup(parent).transform;
            group.SetSiblingIndex(szSiblingIndex);
            var label = charstate.Type + " [" + charstate.Uom +"]";
            CreateLabel(label, group); 
            if (charstate.Data.ValueType == CharValueType.Float)
            {
                
                var input = CreateInput(charstate.FloatValue, group);

                input.onValueChanged.RemoveAllListeners();
                input.onValueChanged.AddListener(vl =>
                {
                    charstate.FloatValue = float.Parse(vl);
                });
            }
            else if (charstate.Data.ValueType == CharValueType.Int)
            {
                var input = CreateInput(charstate.IntValue, group);

                input.onValueChanged.RemoveAllListeners();
                input.onValueChanged.AddListener(vl =>
                {
                    charstate.IntValue = int.Parse(vl);
                });
            }

            actorLevelList.Add(group.gameObject);
        }
        
        // The header is tracked last so the next skill change removes it together with its rows.
        actorLevelList.Add(szGroup.gameObject);

    }

    /// <summary>
    /// value is the skill as an int and v is the number of options shown.
    /// </summary>
    GameObject DrawSkillsDropDownList(Actor actor, string name, int value, int v, Transform parent, Action onChange)
    {
        var group = CreateGroup(parent);
        CreateLabel(name, group.transform);
        CreateDropDownList(
            Enumerable.Range(1, v).Select(x => x.ToString()).ToList(),
            0,
            x =>
            {
                var t = (SkillType) value;

                // Stores the zero-based index, adding the skill's key on its first change and
                // overwriting it afterwards.
                if (model.ActorLevel.ContainsKey(t))
                {
                    model.ActorLevel[t] = x;
                }
                else model.ActorLevel.Add(t, x);
                
                onChange();
            },
            group.transform);

        return group.gameObject;
    }
    
    Dropdown CreateDropDownList(List<string> list, int selectedIndex = 0, Action<int> onChanged = null, Transform parent = null)
    {
        var dd = Instantiate(this.drowpTemplate, parent, false);

        // Options are added before the selection is set, so selectedIndex refers to the new
        // options.
        dd.AddOptions(list);

        dd.value = selectedIndex;

        // A null onChanged makes selection changes do nothing.
        dd.OnValueChangedAsObservable()
            .Subscribe(x => onChanged?.Invoke(x));

        return dd;
    }
    
    Text CreateLabel(string text, Transform parent = null)
    {
        var p = GameObject.Instantiate(textTemplate, parent, false);

        p.GetComponent<Text>().text = text;

        return p;
    }
    
    LayoutGroup CreateGroup(Transform parent = null)
    {
        var p = GameObject.Instantiate(itemsLayoutTemplate, parent, false);

        return p;
    }
    
    /// <summary>
    /// The value is shown through ToString; no listener is attached here, so callers add their own
    /// write-back.
    /// </summary>
    InputField CreateInput(object value, Transform parent = null)
    {
        var p = GameObject.Instantiate(inputTemplate, parent.transform, false);

        p.text = value.ToString();

        return p;
    }

    /// <summary>
    /// Returns the row group, label and input; callers track Item1 so the whole row can be
    /// destroyed.
    /// </summary>
    Tuple<GameObject, Text, InputField> CreateLabelWithInput<T>(string label, T origValue, Action<T> setFn,
        Transform parent) where T : struct
    {
        var sz = CreateGroup(parent).transform;
        var label1 = CreateLabel(label, sz);
        var input1 = CreateInput(origValue, sz);

        // Drops any runtime listeners on the fresh clone before adding the single write-back.
        input1.onValueChanged.RemoveAllListeners();
        input1.onValueChanged.AddListener(value =>
        {
            // Text is converted with Convert.ChangeType, e.g. "2.5" becomes 2.5f for a float
            // field.
            setFn((T)Convert.ChangeType(value, typeof(T)));
        });

        return new Tuple<GameObject, Text, InputField>(sz.gameObject, label1, input1);
    }

    /// <summary>
    /// Rebuilds parent with one row per public instance field of T, read from the property's
    /// current value.
    /// </summary>
    void DinamicRender<T>(ReactiveProperty<T> reactiveObj, Transform parent)
    {
        var obj = reactiveObj.Value;
        var fields = typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

        // Destroy is deferred to the end of the frame, so childCount and GetChild stay stable
        // during this loop.
        for (var i = 0; i < parent.childCount; ++i)
            GameObject.Destroy(parent.GetChild(i).gameObject);

        foreach (var fieldInfo in fields)
        {
            LayoutGroup group = GameObject.Instantiate(this.itemsLayoutTemplate, parent, false);
            group.name = fieldInfo.Name;
            Text label = GameObject.Instantiate(this.textTemplate, group.transform, false);
            label.GetComponent<Text>().text = fieldInfo.Name + ":";


            var value = fieldInfo.GetValue(obj);
            var type = fieldInfo.FieldType;
            // String, int and float fields are shown in inputs that have no listener, so edits are
            // not written back.
            if (type == typeof(string) || type == typeof(int) || type == typeof(float))
            {
                InputField input = GameObject.Instantiate(this.inputTemplate, group.transform, false);
                input.text = value.ToString();
            }
            else if (type.IsEnum)
            {
                List<string> list = Enum.GetNames(type).ToList();
                var enumVals = Enum.GetValues(type);
                Dropdown dd = GameObject.Instantiate(this.drowpTemplate, group.transform, false);

                dd.AddOptions(list);

                // Selects the position of the field's current value within the enum's value list.
                dd.value = Array.IndexOf(enumVals, value);

                dd.OnValueChangedAsObservable()
                    .Subscribe(x =>
                    {
                        // Writes the selected index into the field and raises CommitChange only if
                        // it is not already set.
                        fieldInfo.SetValue(obj, x);
                        if (!model.CommitChange.Value)
                            model.CommitChange.Value = true;
                    });
            }

        }
    }
    
    private Tuple<GameObject, Text, InputField> CreateItemSlot<T>(string labelText, string defaultId, 
        SortedListSettings<string, T> list, Func<T, bool> filter, Transform parent) where T : DataBlock, IComparable<T>, IOwnerId<string>, new()
    {
        var label = CreateLabel(labelText, parent.transform);
        // The label's hash code is this slot's key in ActorEquip, so each slot keeps one entry
        // that later edits overwrite.
        var hash = label.GetHashCode();

        actorChrList.Add(label.gameObject);
        var item = list.Get(defaultId);
        var group = CreateGroup(parent).transform;

        // "{None}" is shown when the lookup fails or the filter rejects the item; otherwise the id
        // and its localized name.
        string itemName = item == null || !filter(item) ? "{None}" : item.Id + " '" + localizer.Get(Item.GetItemNameId(item.Id)) + "'";

        var label1 = CreateLabel(itemName, group);
        var input1 = CreateInput(defaultId, group);
        

        input1.onValueChanged.RemoveAllListeners();
        input1.onValueChanged.AddListener(value =>
        {
            item = list.Get(value);
            itemName = item == null || !filter(item) ? "{None}" : item.Id + " '" + localizer.Get(Item.GetItemNameId(item.Id)) + "'"; 
            label1.text = itemName;

            ItemPack existItem = null;
            // A found item equips a single copy; an id that matches nothing stores null under the
            // slot's key.
            var newItem = item != null ? new ItemPack(item.Id, 1) : null;

            // Adds the slot's entry on the first edit and overwrites it afterwards.
            if(!model.ActorEquip.TryGetValue(hash, out existItem))
                model.ActorEquip.Add(hash, newItem);
            else model.ActorEquip[hash] = newItem;
            
        });


        actorChrList.Add(group.gameObject);

        return new Tuple<GameObject, Text, InputField>(label.gameObject, label1, input1);
    }
    
}

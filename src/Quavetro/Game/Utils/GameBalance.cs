using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
	/// <summary>
	/// The game balance: every settings table of the game, loaded from (and
	/// saved to) the folder of the current balance, BalancePath
	/// (Paths.xml "GAME_BALANCE_FOLDER" / the name in its settings.txt;
	/// relative paths are inside the streaming assets). The tables are its
	/// children: their items reach the balance through them.
	/// </summary>
	public class GameBalance : IGameBalanceHolder
	{
		#region Tables

		private readonly CharacteristicSettings mCharacteristics = new CharacteristicSettings();
		private readonly VariableSettings mVariables = new VariableSettings();
		private readonly EntityDescriptions mEntityDescriptions = new EntityDescriptions();
		private readonly EffectSettings mEffects = new EffectSettings();
		private readonly ItemSettings mItems = new ItemSettings();
		private readonly WeaponSettings mWeapons = new WeaponSettings();
		private readonly AmmunitionSettings mAmmunitions = new AmmunitionSettings();
		private readonly ArmorSettings mArmors = new ArmorSettings();
		private readonly ArmorSetSettings mArmorSets = new ArmorSetSettings();
		private readonly CastleWeaponSettings mCastleWeapons = new CastleWeaponSettings();
		private readonly PotionSettings mPotions = new PotionSettings();
		private readonly PetSettings mPets = new PetSettings();
		private readonly LampSettings mLamps = new LampSettings();
		private readonly ScrollSettings mScrolls = new ScrollSettings();
		private readonly SigilSettings mSigils = new SigilSettings();
		private readonly TrapSettings mTraps = new TrapSettings();
		private readonly RecipesSettings mRecipes = new RecipesSettings();
		private readonly WorkshopSettings mWorkshops = new WorkshopSettings();
		private readonly BuildingSettings mBuildings = new BuildingSettings();
		private readonly CastleSettings mCastles = new CastleSettings();
		private readonly SkillSettings mSkills = new SkillSettings();
		private readonly ActorSettings mActors = new ActorSettings();
		private readonly BotSettings mBots = new BotSettings();
		private readonly CreatureSettings mCreatures = new CreatureSettings();
		private readonly CreatureAnimationSettings mCreatureAnimations = new CreatureAnimationSettings();
		private readonly CreatureBoxSettings mCreatureBoxes = new CreatureBoxSettings();
		private readonly TroopSettings mTroops = new TroopSettings();
		private readonly FaunaSettings mFauna = new FaunaSettings();
		private readonly FaunaOtherSettings mFaunaOther = new FaunaOtherSettings();
		private readonly FloraSettings mFlora = new FloraSettings();
		private readonly PlantsSetings mPlants = new PlantsSetings();
		private readonly StoneSettings mStones = new StoneSettings();
		private readonly CaveSettings mCaves = new CaveSettings();
		private readonly DungeonSettings mDungeons = new DungeonSettings();
		private readonly ChestSettings mChests = new ChestSettings();
		private readonly TrophySettings mTrophies = new TrophySettings();
		private readonly TeamSettings mTeams = new TeamSettings();
		private readonly LandSettings mLands = new LandSettings();
		private readonly MessageSettings mMessages = new MessageSettings();
		private readonly StorySettings mStories = new StorySettings();
		private readonly AchievmentSettings mAchievments = new AchievmentSettings();
		private readonly AudioSettings mAudio = new AudioSettings();
		private readonly DayCycleSettings mDayCycleSettings = new DayCycleSettings();
		private readonly DifferentSettings mDifferent = new DifferentSettings();

		#endregion

		#region Fields

		private readonly BalanceSettings mBalances;
		private readonly ILocalization mLocalization;

		/// <summary>
		/// The tables in load order, each with the setter of its folder.
		/// </summary>
		private readonly List<ISettings> mTables = new List<ISettings>();
		private readonly List<Action<string>> mFolderSetters = new List<Action<string>>();

		#endregion

		public GameBalance(PathContainer thePaths, ILocalization theLocalization)
		{
			mBalances = new BalanceSettings(thePaths);
			mLocalization = theLocalization;

			Add(mCharacteristics);
			Add(mVariables);
			Add(mEntityDescriptions);
			Add(mEffects);
			Add(mItems);
			Add(mWeapons);
			Add(mAmmunitions);
			Add(mArmors);
			Add(mArmorSets);
			Add(mCastleWeapons);
			Add(mPotions);
			Add(mPets);
			Add(mLamps);
			Add(mScrolls);
			Add(mSigils);
			Add(mTraps);
			Add(mRecipes);
			Add(mWorkshops);
			Add(mBuildings);
			Add(mCastles);
			Add(mSkills);
			Add(mActors);
			Add(mBots);
			Add(mCreatures);
			Add(mCreatureAnimations);
			Add(mCreatureBoxes);
			Add(mTroops);
			Add(mFauna);
			Add(mFaunaOther);
			Add(mFlora);
			Add(mPlants);
			Add(mStones);
			Add(mCaves);
			Add(mDungeons);
			Add(mChests);
			Add(mTrophies);
			Add(mTeams);
			Add(mLands);
			Add(mMessages);
			Add(mStories);
			Add(mAchievments);
			Add(mAudio);
			Add(mDayCycleSettings);
			Add(mDifferent);
		}

		#region Properties

		GameBalance IGameBalanceHolder.GameBalance
		{
			get { return this; }
		}

		public ILocalization Localization
		{
			get { return mLocalization; }
		}

		/// <summary>
		/// The list of balances (settings.txt) and the current one.
		/// </summary>
		public BalanceSettings Balances
		{
			get { return mBalances; }
		}

		/// <summary>
		/// Folder of the current balance's tables.
		/// </summary>
		public string BalancePath
		{
			get { return mBalances.GetBalancePath(); }
		}

		public AchievmentSettings Achievments { get { return mAchievments; } }
		public ActorSettings Actors { get { return mActors; } }
		public AmmunitionSettings Ammunitions { get { return mAmmunitions; } }
		public ArmorSettings Armors { get { return mArmors; } }
		public ArmorSetSettings ArmorSets { get { return mArmorSets; } }
		public AudioSettings Audio { get { return mAudio; } }
		public BotSettings Bots { get { return mBots; } }
		public BuildingSettings Buildings { get { return mBuildings; } }
		public CastleSettings Castles { get { return mCastles; } }
		public CastleWeaponSettings CastleWeapons { get { return mCastleWeapons; } }
		public CaveSettings Caves { get { return mCaves; } }
		public CharacteristicSettings Characteristics { get { return mCharacteristics; } }
		public ChestSettings Chests { get { return mChests; } }
		public CreatureAnimationSettings CreatureAnimations { get { return mCreatureAnimations; } }
		public CreatureBoxSettings CreatureBoxes { get { return mCreatureBoxes; } }
		public CreatureSettings Creatures { get { return mCreatures; } }
		public DayCycleSettings DayCycleSettings { get { return mDayCycleSettings; } }
		public DifferentSettings Different { get { return mDifferent; } }
		public DungeonSettings Dungeons { get { return mDungeons; } }
		public EffectSettings Effects { get { return mEffects; } }
		public EntityDescriptions EntityDescriptions { get { return mEntityDescriptions; } }
		public FaunaSettings Fauna { get { return mFauna; } }
		public FaunaOtherSettings FaunaOther { get { return mFaunaOther; } }
		public FloraSettings Flora { get { return mFlora; } }
		public ItemSettings Items { get { return mItems; } }
		public LampSettings Lamps { get { return mLamps; } }
		public LandSettings Lands { get { return mLands; } }
		public MessageSettings Messages { get { return mMessages; } }
		public PetSettings Pets { get { return mPets; } }
		public PlantsSetings Plants { get { return mPlants; } }
		public PotionSettings Potions { get { return mPotions; } }
		public RecipesSettings Recipes { get { return mRecipes; } }
		public ScrollSettings Scrolls { get { return mScrolls; } }
		public SigilSettings Sigils { get { return mSigils; } }
		public SkillSettings Skills { get { return mSkills; } }
		public StoneSettings Stones { get { return mStones; } }
		public StorySettings Stories { get { return mStories; } }
		public TeamSettings Teams { get { return mTeams; } }
		public TrapSettings Traps { get { return mTraps; } }
		public TrophySettings Trophies { get { return mTrophies; } }
		public TroopSettings Troops { get { return mTroops; } }
		public VariableSettings Variables { get { return mVariables; } }
		public WeaponSettings Weapons { get { return mWeapons; } }
		public WorkshopSettings Workshops { get { return mWorkshops; } }

		#endregion

		#region Load and save

		/// <summary>
		/// Loads the balance named theName, or with null the current one of settings.txt.
		/// A name that settings.txt doesn't list leaves Balances.CurrBalanceIndex at -1.
		/// </summary>
		public void Load(string theName)
		{
			mBalances.Load(null);
			if (theName != null)
			{
				mBalances.CurrBalanceName = theName;
				mBalances.CurrBalanceIndex = mBalances.Balances.IndexOf(theName);
			}

			string aPath = BalancePath;
			for (int i = 0; i < mTables.Count; ++i)
			{
				mFolderSetters[i](aPath);
				mTables[i].Load();
			}
		}

		#endregion

		#region Lookup

		/// <summary>
		/// The item theId of the table whose items are TItem (null if none has it).
		/// </summary>
		public TItem Get<TId, TItem>(TId theId) where TItem : DataBlock, IComparable<TItem>, IOwnerId<TId>, new()
		{
			for (int i = 0; i < mTables.Count; ++i)
			{
				Engine.Storage.Collections.SortedList<TId, TItem> aTable = mTables[i] as Engine.Storage.Collections.SortedList<TId, TItem>;
				if (aTable != null)
				{
					return aTable.Get(theId);
				}
			}
			return null;
		}

		#endregion

		#region Tables

		private void Add<TId, TItem>(SortedListSettings<TId, TItem> theTable) where TItem : DataBlock, IComparable<TItem>, IOwnerId<TId>, new()
		{
			Add(theTable, delegate (string thePath) { theTable.FolderPath = thePath; });
		}

		private void Add<TItem>(ListSettings<TItem> theTable) where TItem : DataBlock, new()
		{
			Add(theTable, delegate (string thePath) { theTable.FolderPath = thePath; });
		}

		private void Add(BaseSettings theTable)
		{
			Add(theTable, delegate (string thePath) { theTable.FolderPath = thePath; });
		}

		private void Add(ISettings theTable, Action<string> theFolderSetter)
		{
			IChild aChild = theTable as IChild;
			if (aChild != null)
			{
				aChild.Parent = this;
			}
			mTables.Add(theTable);
			mFolderSetters.Add(theFolderSetter);
		}

		#endregion
	}
}

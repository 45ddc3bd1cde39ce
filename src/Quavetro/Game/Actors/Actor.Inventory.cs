using System;
using System.Text;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Base;
using Quavetro.Game.Inventories;
using Quavetro.Game.Items;
using Quavetro.Game.Journals;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Statistics;
using Quavetro.Game.Storages;

using CharacteristicList = Quavetro.Game.Rpgs.CharacteristicList;

namespace Quavetro.Game.Actors
{
	/// <summary>
	/// This part: items. Bags, equipment and armour live in the Inventory; the "Ex" forms also
	/// count the team's quest storage. Shop prices: buying costs Item.Cost plus ShopPriceBonus
	/// percent, selling gives Item.Cost. A recipe needs its ingredients and its Cost in money and
	/// takes both. Requests of tasks and ultimatums are items brought in; a task pays its prize.
	/// </summary>
	public partial class Actor
	{
		#region Item counts

		public int GetItemCount(string theItemId)
		{
			var anInventory = Inventory;
			return anInventory != null ? anInventory.GetItemCount(theItemId) : 0;
		}

		/// <summary>
		/// Items in the inventory and in the team's quest storage.
		/// </summary>
		public int GetItemCountEx(string theItemId)
		{
			var aCount = GetItemCount(theItemId);

			var aQuestStorage = QuestStorage;
			if (aQuestStorage != null)
			{
				aCount += aQuestStorage.GetItemCount(theItemId);
			}

			return aCount;
		}

		/// <summary>
		/// Removes items from the inventory, then from the team's quest storage; returns the removed count.
		/// </summary>
		public int RemoveItemEx(string theItemId, int theCount = 1)
		{
			var aRemoved = 0;

			var anInventory = Inventory;
			if (anInventory != null)
			{
				aRemoved = anInventory.RemoveItem(theItemId, theCount);
			}

			var aQuestStorage = QuestStorage;
			if (aRemoved < theCount && aQuestStorage != null)
			{
				aRemoved += aQuestStorage.RemoveItem(theItemId, theCount - aRemoved);
			}

			return aRemoved;
		}

		public Cell Find<TItem>(Predicate<TItem> thePredicate)
			where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
		{
			var anInventory = Inventory;
			return anInventory != null ? anInventory.Find<TItem>(thePredicate) : null;
		}

		private Storage QuestStorage
		{
			get
			{
				var aTeam = Team;
				return aTeam != null ? aTeam.QuestStorage : null;
			}
		}

		#endregion

		#region Packs

		/// <summary>
		/// Puts the pack into the bags; returns the count put.
		/// </summary>
		public int AddPack(Pack thePack)
		{
			var anInventory = Inventory;
			return anInventory != null && thePack != null ? anInventory.AddPackToBags(thePack) : 0;
		}

		/// <summary>
		/// Puts the pack into the bags and drops what does not fit; returns the count put into the bags.
		/// </summary>
		public int AddOrDropPack(Pack thePack)
		{
			if (thePack == null || thePack.IsEmpty) { return 0; }

			var aCount = thePack.ItemCount;
			var anAdded = AddPack(thePack);

			if (anAdded < aCount && !thePack.IsEmpty)
			{
				DropPack(thePack);
			}

			return anAdded;
		}

		private bool DropPack(Pack thePack)
		{
			if (mBehaviour != null)
			{
				return mBehaviour.DropLoot(thePack);
			}

			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			aGameSession.Loots.Drop(mLocation, thePack, Position);
			return true;
		}

		#endregion

		#region Recipes

		public bool CanCraftRecipe(Recipe theRecipe)
		{
			return CanCraftRecipe(theRecipe, false);
		}

		/// <summary>
		/// As CanCraftRecipe, counting the team's quest storage too.
		/// </summary>
		public bool CanCraftRecipeEx(Recipe theRecipe)
		{
			return CanCraftRecipe(theRecipe, true);
		}

		public bool RemoveItemByRecipe(Recipe theRecipe)
		{
			return RemoveItemByRecipe(theRecipe, false);
		}

		public bool RemoveItemByRecipeEx(Recipe theRecipe)
		{
			return RemoveItemByRecipe(theRecipe, true);
		}

		/// <summary>
		/// Takes the recipe's ingredients and cost and puts the product into the bags; what does
		/// not fit is dropped at thePlace (or at the actor).
		/// </summary>
		public bool CraftRecipe(ItemRecipe theRecipe, Transform thePlace)
		{
			var aGameSession = GameSession;
			if (theRecipe == null || aGameSession == null) { return false; }

			if (!RemoveItemByRecipe(theRecipe)) { return false; }

			var aPack = aGameSession.Packs.Create(theRecipe.Id, Math.Max(1, theRecipe.ProductCount));
			if (aPack == null) { return false; }

			aPack.AddRef();

			var aCount = aPack.ItemCount;
			var anAdded = AddPack(aPack);
			if (anAdded < aCount && !aPack.IsEmpty)
			{
				if (thePlace != null)
				{
					aGameSession.Loots.Drop(mLocation, aPack, (Vector2)thePlace.position);
				}
				else
				{
					DropPack(aPack);
				}
			}

			aPack.ReleaseRef();

			var aStatistic = Statistic;
			if (aStatistic != null)
			{
				aStatistic.AddStat(ActorStatistic.StatId.ItemsCrafted, 1);
			}

			return true;
		}

		private bool CanCraftRecipe(Recipe theRecipe, bool theWithQuestStorage)
		{
			if (theRecipe == null) { return false; }

			if (theRecipe.Cost > mMoney) { return false; }

			foreach (var anIngredient in theRecipe)
			{
				if (!IsValidItemId(anIngredient.ItemId)) { continue; }

				var aCount = theWithQuestStorage ? GetItemCountEx(anIngredient.ItemId) : GetItemCount(anIngredient.ItemId);
				if (aCount < anIngredient.ItemCount) { return false; }
			}

			return true;
		}

		private bool RemoveItemByRecipe(Recipe theRecipe, bool theWithQuestStorage)
		{
			if (!CanCraftRecipe(theRecipe, theWithQuestStorage)) { return false; }

			var anInventory = Inventory;
			foreach (var anIngredient in theRecipe)
			{
				if (!IsValidItemId(anIngredient.ItemId)) { continue; }

				if (theWithQuestStorage)
				{
					RemoveItemEx(anIngredient.ItemId, anIngredient.ItemCount);
				}
				else if (anInventory != null)
				{
					anInventory.RemoveItem(anIngredient.ItemId, anIngredient.ItemCount);
				}
			}

			if (theRecipe.Cost > 0)
			{
				Money = mMoney - theRecipe.Cost;
			}

			return true;
		}

		private static bool IsValidItemId(string theItemId)
		{
			return !string.IsNullOrEmpty(theItemId) && theItemId != Item.InvalidId;
		}

		#endregion

		#region Shop

		public int GetBuyItemCost(Item theItem)
		{
			if (theItem == null) { return 0; }

			return theItem.Cost + (theItem.Cost * mShopPriceBonus) / 100;
		}

		public int GetSellItemCost(Item theItem)
		{
			return theItem != null ? theItem.Cost : 0;
		}

		/// <summary>
		/// How many of theCount items the actor can pay for and fit into its bags.
		/// </summary>
		public int HowManyItemICanBuy(string theItemId, int theCount)
		{
			var aGameBalance = GameBalance;
			var anInventory = Inventory;
			if (aGameBalance == null || anInventory == null || theCount <= 0) { return 0; }

			var anItem = aGameBalance.Items.Get(theItemId);
			if (anItem == null) { return 0; }

			var aCount = theCount;

			var aCost = GetBuyItemCost(anItem);
			if (aCost > 0)
			{
				aCount = Math.Min(aCount, mMoney / aCost);
			}

			var aBag = anInventory.GetStorage(Inventory.GetBagStorageForItem(anItem.Type));
			aCount = aBag != null ? Math.Min(aCount, aBag.CanAddItem(theItemId, aCount)) : 0;

			return Math.Max(0, aCount);
		}

		/// <summary>
		/// Buys up to theCount items of a shop pack (they leave the pack); returns the count bought.
		/// </summary>
		public int BuySubPack(Pack thePack, int theCount)
		{
			if (thePack == null || thePack.IsEmpty || thePack.Item == null) { return 0; }

			var anItem = thePack.Item;
			var aCount = HowManyItemICanBuy(thePack.ItemId, Math.Min(theCount, thePack.ItemCount));
			if (aCount <= 0) { return 0; }

			var aSubPack = thePack.Sub(aCount);
			if (aSubPack == null) { return 0; }

			aSubPack.AddRef();

			var aBought = AddPack(aSubPack);
			if (aBought < aCount && !aSubPack.IsEmpty)
			{
				thePack.Add(aSubPack);
			}

			aSubPack.ReleaseRef();

			if (aBought > 0)
			{
				Money = mMoney - GetBuyItemCost(anItem) * aBought;
			}

			return aBought;
		}

		/// <summary>
		/// Sells a pack to the shop: copies of its items go to the shop storage and are paid.
		/// The pack itself is left alone; returns the count sold (the caller takes them away).
		/// </summary>
		public int SellPack(Pack thePack)
		{
			var anInventory = Inventory;
			if (anInventory == null || thePack == null || thePack.IsEmpty || thePack.Item == null) { return 0; }

			var anItem = thePack.Item;
			if (!anInventory.CanSellItem(anItem)) { return 0; }

			var aCopy = thePack.Clone();
			if (aCopy == null) { return 0; }

			aCopy.AddRef();
			var aSold = anInventory.AddShopPack(aCopy);
			aCopy.ReleaseRef();

			if (aSold > 0)
			{
				Money = mMoney + GetSellItemCost(anItem) * aSold;
			}

			return aSold;
		}

		public bool IsShopStorage(ushort theStorageId)
		{
			var anInventory = Inventory;
			return anInventory != null && anInventory.IsShopStorage(theStorageId);
		}

		public bool IsEquipmentStorage(ushort theStorageId)
		{
			var anInventory = Inventory;
			return anInventory != null && anInventory.IsEquipmentStorage(theStorageId);
		}

		public bool IsShopCell(Cell theCell)
		{
			return theCell != null && theCell.Storage != null && IsShopStorage(theCell.Storage.Id);
		}

		public bool IsBagCell(Cell theCell)
		{
			var anInventory = Inventory;
			return theCell != null && theCell.Storage != null && anInventory != null && anInventory.IsBagStorage(theCell.Storage.Id);
		}

		private bool IsWornCell(Cell theCell)
		{
			var anInventory = Inventory;
			if (theCell == null || theCell.Storage == null || anInventory == null) { return false; }

			return anInventory.IsEquipmentStorage(theCell.Storage.Id) || anInventory.IsArmorStorage(theCell.Storage.Id);
		}

		#endregion

		#region Cells

		/// <summary>
		/// Uses the item of a cell: equips (or selects, or takes off) gear, starts the effect of
		/// food, potions and pets, learns the skill of a sigil, places traps, creatures, lamps and
		/// doors. Raises ItemUseEvent.
		/// </summary>
		public bool UseCell(Cell theCell)
		{
			if (theCell == null || theCell.IsEmpty || mDead || IsShopCell(theCell)) { return false; }

			var anItem = theCell.Item;
			if (anItem == null) { return false; }

			var aResult = false;
			switch (anItem.Type)
			{
				case ItemType.Armor:
				case ItemType.Weapon:
				case ItemType.Ammunition:
					if (!IsWornCell(theCell))
					{
						aResult = Equip(theCell);
					}
					else if (anItem.Type == ItemType.Weapon && IsEquipmentStorage(theCell.Storage.Id) && theCell.Id < (ushort)EquipmentSlot.Ammunition)
					{
						Equipment.WeaponSlotId = theCell.Id;
						aResult = true;
					}
					else
					{
						aResult = TakeOffEquipment(theCell);
					}
					break;

				case ItemType.Potion:
				case ItemType.Eat:
				case ItemType.Food:
				case ItemType.Pet:
					aResult = UseEffectItem(theCell, anItem);
					break;

				case ItemType.Sigil:
					aResult = UseSigil(theCell, anItem);
					break;

				case ItemType.Trap:
				case ItemType.Creature:
					aResult = DropOne(theCell);
					break;

				case ItemType.Lamp:
				case ItemType.Door:
					aResult = PlaceInDungeon(theCell, anItem);
					break;
			}

			if (mItemUseEvent != null)
			{
				mItemUseEvent(this, anItem, aResult);
			}

			return aResult;
		}

		/// <summary>
		/// Moves gear to its slot (armour, weapon, ammunition) and consumables to a free quick slot.
		/// Raises ItemEquipEvent.
		/// </summary>
		public bool EquipCell(Cell theCell)
		{
			if (theCell == null || theCell.IsEmpty || IsShopCell(theCell)) { return false; }

			var anItem = theCell.Item;
			var aResult = Equip(theCell);

			if (mItemEquipEvent != null && anItem != null)
			{
				mItemEquipEvent(this, anItem, aResult);
			}

			return aResult;
		}

		/// <summary>
		/// Moves the pack of an equipment or armour cell into the bags.
		/// </summary>
		public bool TakeOffEquipment(Cell theCell)
		{
			if (theCell == null || theCell.IsEmpty || !IsWornCell(theCell)) { return false; }

			var aPack = theCell.Pack;
			var aCount = aPack.ItemCount;

			aPack.AddRef();
			var anAdded = Inventory.AddPackToBags(aPack);
			if (anAdded >= aCount)
			{
				theCell.RemovePack();
			}
			aPack.ReleaseRef();

			return anAdded > 0;
		}

		/// <summary>
		/// Drops the whole pack of a cell on the ground (traps are placed, creatures released).
		/// </summary>
		public bool DropCell(Cell theCell)
		{
			if (theCell == null || theCell.IsEmpty || IsShopCell(theCell)) { return false; }

			var aPack = theCell.Pack;
			aPack.AddRef();

			var aResult = mBehaviour != null ? mBehaviour.Drop(aPack) : DropPack(aPack);
			if (aResult)
			{
				theCell.RemovePack();
			}

			aPack.ReleaseRef();
			return aResult;
		}

		public bool PlaceTrap(Pack thePack, Vector3 thePosition)
		{
			var aGameSession = GameSession;
			if (aGameSession == null || thePack == null || thePack.IsEmpty) { return false; }

			aGameSession.Traps.Drop(thePack, new Vector2(thePosition.x, thePosition.y));
			return true;
		}

		/// <summary>
		/// Lets the creatures caught in a trap (a creature item) out as a temporary troop.
		/// </summary>
		public bool ReleaseCreature(Pack thePack, Vector3 thePosition)
		{
			var aGameSession = GameSession;
			var aGameBalance = GameBalance;
			if (aGameSession == null || aGameBalance == null || thePack == null || thePack.IsEmpty) { return false; }

			string aCreatureId = null;
			foreach (var aTrap in aGameBalance.Traps)
			{
				foreach (var aTrapCreature in aTrap)
				{
					if (aTrapCreature.ItemId == thePack.ItemId)
					{
						aCreatureId = aTrapCreature.CreatureId;
						break;
					}
				}

				if (aCreatureId != null) { break; }
			}

			if (aCreatureId == null) { return false; }

			var aTroop = aGameSession.Fauna.CreateTemporaryTroop(mLocation, new Vector2(thePosition.x, thePosition.y), aCreatureId, thePack.ItemCount, Fauna.FaunaManager.TempTroopID);
			return aTroop != null;
		}

		private bool Equip(Cell theCell)
		{
			var anInventory = Inventory;
			var aGameBalance = GameBalance;
			var anItem = theCell.Item;
			if (anInventory == null || aGameBalance == null || anItem == null) { return false; }

			Cell aTarget = null;
			switch (anItem.Type)
			{
				case ItemType.Armor:
					{
						var anArmor = aGameBalance.Armors.Get(anItem.Id);
						var aStorage = anInventory.Armors.Storage;
						if (anArmor != null && aStorage != null)
						{
							aTarget = aStorage.GetCell(anInventory.GetArmorSlotId(anArmor.Type));
						}
					}
					break;

				case ItemType.Weapon:
					{
						var aWeapon = aGameBalance.Weapons.Get(anItem.Id);
						var aStorage = anInventory.Equipment.Storage;
						if (aWeapon != null && aStorage != null)
						{
							aTarget = aStorage.GetCell(anInventory.GetEquipmentSlotId(aWeapon.Type));
						}
					}
					break;

				case ItemType.Ammunition:
					{
						var aStorage = anInventory.Equipment.Storage;
						aTarget = aStorage != null ? aStorage.GetCell((int)EquipmentSlot.Ammunition) : null;
					}
					break;

				case ItemType.Potion:
				case ItemType.Eat:
				case ItemType.Food:
				case ItemType.Trap:
				case ItemType.Lamp:
				case ItemType.Scroll:
				case ItemType.Pet:
					aTarget = FindQuickSlot(anInventory.Equipment.Storage, anItem.Id);
					break;
			}

			if (aTarget == null || ReferenceEquals(aTarget, theCell)) { return false; }

			if (!aTarget.IsEmpty && aTarget.ItemId == theCell.ItemId)
			{
				if (aTarget.AddPack(theCell.Pack) <= 0) { return false; }
			}
			else
			{
				aTarget.SwapPacks(theCell);
			}

			if (anItem.Type == ItemType.Weapon && aTarget.Id <= (ushort)EquipmentSlot.RangedWeapon)
			{
				anInventory.Equipment.WeaponSlotId = aTarget.Id;
			}

			return true;
		}

		/// <summary>
		/// A quick slot (Slot1..Slot4) with the same item and room, else the first empty one.
		/// </summary>
		private static Cell FindQuickSlot(Storage theStorage, string theItemId)
		{
			if (theStorage == null) { return null; }

			Cell anEmpty = null;
			for (var aSlot = EquipmentSlot.Slot1; aSlot <= EquipmentSlot.Slot4; aSlot++)
			{
				var aCell = theStorage.GetCell((int)aSlot);
				if (aCell == null) { continue; }

				if (aCell.IsEmpty)
				{
					if (anEmpty == null) { anEmpty = aCell; }
				}
				else if (aCell.ItemId == theItemId && !aCell.IsFullStack)
				{
					return aCell;
				}
			}

			return anEmpty;
		}

		private bool UseEffectItem(Cell theCell, Item theItem)
		{
			var anEffect = theItem.GetEffect();
			if (anEffect == null) { return false; }

			if (Effects.StartEffect(anEffect.Id) == null) { return false; }

			theCell.RemoveItem(1);

			var aStatistic = Statistic;
			if (theItem.Type == ItemType.Potion && aStatistic != null)
			{
				aStatistic.UsePostion(theItem.Id);
			}

			return true;
		}

		/// <summary>
		/// A sigil teaches the skill of its id once, for its cost in skill points.
		/// </summary>
		private bool UseSigil(Cell theCell, Item theItem)
		{
			if (mSkills.Contains(theItem.Id)) { return false; }

			var aGameBalance = GameBalance;
			var aSigil = aGameBalance != null ? aGameBalance.Sigils.Get(theItem.Id) : null;
			if (aSigil != null && mExperience.GetSkillPoints() < aSigil.ExpCost) { return false; }

			if (!mSkills.Create(theItem.Id)) { return false; }

			theCell.RemoveItem(1);
			return true;
		}

		private bool DropOne(Cell theCell)
		{
			if (mBehaviour == null) { return false; }

			var aPack = theCell.SubPack(1);
			if (aPack == null) { return false; }

			aPack.AddRef();

			var aResult = mBehaviour.Drop(aPack);
			if (!aResult)
			{
				theCell.AddPack(aPack);
			}

			aPack.ReleaseRef();
			return aResult;
		}

		/// <summary>
		/// Lamps light the dungeon tile of the actor; the door item makes a door there.
		/// </summary>
		private bool PlaceInDungeon(Cell theCell, Item theItem)
		{
			var aGameSession = GameSession;
			if (aGameSession == null || !Locations.IsDungeon(mLocation)) { return false; }

			var aDungeon = aGameSession.Dungeons.GetDungeon(mLocation);
			if (aDungeon == null) { return false; }

			var aResult = theItem.Type == ItemType.Lamp
				? aDungeon.PutLamp(theItem.Id, Position)
				: aDungeon.MakeDoor(aDungeon.GetTilePos(Position));

			if (aResult)
			{
				theCell.RemoveItem(1);
			}

			return aResult;
		}

		#endregion

		#region Formatting

		/// <summary>
		/// The item's characteristics, each with its difference to the item worn in the same slot.
		/// </summary>
		public StringBuilder FormatCharacteristics(StringBuilder theBuffer, Item theItem)
		{
			if (theItem == null) { return theBuffer; }

			var aCharacteristics = theItem.GetCharacteristics();
			var aWorn = GetWornCharacteristics(theItem);
			if (aCharacteristics == null || aWorn == null)
			{
				return theItem.FormatCharacteristics(theBuffer);
			}

			for (var i = 0; i < aCharacteristics.Count; i++)
			{
				var aCharacteristic = aCharacteristics.GetByIndex(i);

				if (theBuffer.Length > 0)
				{
					theBuffer.Append("\n");
				}

				aCharacteristic.Format(theBuffer);

				if (aCharacteristic.IntValue != aWorn.GetIntValue(aCharacteristic.Id))
				{
					theBuffer.Append(" (");
					aCharacteristic.FormatDiffValue(theBuffer, aWorn);
					theBuffer.Append(")");
				}
			}

			return theBuffer;
		}

		/// <summary>
		/// The set's title with the count of its parts worn, then its characteristics.
		/// </summary>
		public StringBuilder FormatArmorSet(StringBuilder theBuffer, ArmorSet theArmorSet)
		{
			if (theArmorSet == null) { return theBuffer; }

			theArmorSet.FormatTitle(theBuffer);

			var anArmors = Armors;
			if (anArmors != null)
			{
				theBuffer.Append(" (").Append(anArmors.GetArmorSetPartCount(theArmorSet)).Append("/").Append(anArmors.ArmorSetPartMax).Append(")");
			}

			theArmorSet.FormatCharacterisctics(theBuffer);
			return theBuffer;
		}

		/// <summary>
		/// Characteristics of the other item worn in theItem's slot, null if none.
		/// </summary>
		private CharacteristicList GetWornCharacteristics(Item theItem)
		{
			var anInventory = Inventory;
			var aGameBalance = GameBalance;
			if (anInventory == null || aGameBalance == null) { return null; }

			switch (theItem.Type)
			{
				case ItemType.Armor:
					{
						var anArmor = aGameBalance.Armors.Get(theItem.Id);
						var aWorn = anArmor != null ? anInventory.Armors.GetArmor(anInventory.GetArmorSlotId(anArmor.Type)) : null;
						return aWorn != null && aWorn.Id != theItem.Id ? aWorn.Charactersitics : null;
					}

				case ItemType.Weapon:
					{
						var aWeapon = aGameBalance.Weapons.Get(theItem.Id);
						var aWorn = aWeapon != null ? anInventory.Equipment.GetWeapon((ushort)anInventory.GetEquipmentSlotId(aWeapon.Type)) : null;
						return aWorn != null && aWorn.Id != theItem.Id ? aWorn.Charactersitics : null;
					}

				case ItemType.Ammunition:
					{
						var aWorn = anInventory.Equipment.Ammunition;
						return aWorn != null && aWorn.Id != theItem.Id ? aWorn.Charactersitics : null;
					}
			}

			return null;
		}

		#endregion

		#region Requests

		/// <summary>
		/// The actor has the items a task or an ultimatum asks for.
		/// </summary>
		public bool CheckToCompleteRequest(Message theMessage)
		{
			var aRequest = GetRequest(theMessage);
			if (aRequest == null || !IsValidItemId(aRequest.ItemId)) { return false; }

			return GetItemCountEx(aRequest.ItemId) >= aRequest.ItemCount;
		}

		/// <summary>
		/// Gives the requested items away and takes the task's prize (items and money).
		/// </summary>
		public bool TryCompleteRequest(Message theMessage)
		{
			if (!CheckToCompleteRequest(theMessage)) { return false; }

			var aRequest = GetRequest(theMessage);
			RemoveItemEx(aRequest.ItemId, aRequest.ItemCount);

			var aTask = theMessage as TaskMessage;
			if (aTask != null)
			{
				GivePrize(aTask.Prize.ItemId, aTask.Prize.ItemCount, aTask.PrizeMoney);
			}

			return true;
		}

		/// <summary>
		/// A prize shared by an ally: items (into the bags or dropped) and money.
		/// </summary>
		public void GivePrize(string theItemId, int theItemCount, int theMoney)
		{
			if (theMoney > 0)
			{
				Money = mMoney + theMoney;
			}

			var aGameSession = GameSession;
			if (aGameSession == null || !IsValidItemId(theItemId) || theItemCount <= 0) { return; }

			var aPack = aGameSession.Packs.Create(theItemId, theItemCount);
			if (aPack == null) { return; }

			aPack.AddRef();
			AddOrDropPack(aPack);
			aPack.ReleaseRef();
		}

		/// <summary>
		/// Completes the request of a journal record and goes on with its story.
		/// </summary>
		public bool CompleteRecord(Record theRecord)
		{
			if (theRecord == null || theRecord.State == RequestState.Complete || theRecord.Parent == null) { return false; }

			if (!TryCompleteRequest(theRecord.Message)) { return false; }

			theRecord.Parent.CompleteRecord(theRecord);

			var aTeller = theRecord.StoryTeller;
			if (aTeller != null)
			{
				aTeller.Continue();
			}

			return true;
		}

		private static Ingredient GetRequest(Message theMessage)
		{
			var aTask = theMessage as TaskMessage;
			if (aTask != null) { return aTask.Request; }

			var anUltimatum = theMessage as UltimatumMessage;
			return anUltimatum != null ? anUltimatum.Request : null;
		}

		#endregion
	}
}

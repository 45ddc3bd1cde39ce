/*
 * Edits the actor settings held in the game balance inside the game editor. The constructor points
 * the base sorted list at Kernel.GameBalance.Actors, and DrawItem then draws one actor's fields,
 * ranges, stun values, characteristics, start items, animation sounds, levels and profession
 * levels. Each Field-style call shows the current value and returns the edited one, which is
 * written back to the actor. Load fills the animation-name list from the Player prefab, which the
 * animation sound drop-downs need.
 */
using System.Collections.Generic;
using Quavetro.Game.Actors;
using Quavetro.Game.GameEditor;
using Quavetro.Game.Settings;
using Engine;
using Engine.Attributes;
using Engine.Collections;
using Engine.Common;
using Engine.Localization;
using Engine.Storage.Collections;
using UnityEngine;
using Array = Engine.Storage.Collections.Array;
using Actor = Quavetro.Game.Settings.Actor;

namespace Quavetro.Game.Utils
{
	// Game editor actors node
	public class GEActors : GESortedList<string, Actor>
	{
		// Actors
		private ActorSettings mActors;

		// Localization
		private ILocalization mLocalization = null;

		/// <summary>
		/// Animation names read from the Player prefab's ActorAnimator by Load. They stay null
		/// until Load finds both the prefab and the animator, and they serve as both the values and
		/// the labels of the drop-down.
		/// </summary>
		private string[] mActorAnimatons;

		/// <summary>
		/// Selection index of the animation sound list. It starts at -1 and is passed by ref, so
		/// DrawIList keeps it between draws.
		/// </summary>
		private int mAnimationSoundIndex = -1;

		// Items
		private int mItemIndex = -1;

		// Max items i.e. items per start
		public const int StartItemMax = 30;

		// Levels
		private int mLevelIndex = -1;

		// Level modificators
		private int mLevelModificatorIndex = -1;

		// Constructor
		public GEActors(string name) : base(name)
		{
			// Retrieve actors
			mActors = Kernel.GameBalance.Actors;

			// The base list now holds the same ActorSettings reference, not a copy, so item edits
			// change the balance data itself.
			mList = mActors;
			mTitle = "Actors";

			// Localization
			DContainer.TryResolve<ILocalization>(out mLocalization);
		}

		// Draw UI
		public override void DrawUI()
		{
			// Draw actors
			base.DrawUI();
		}

		/// <summary>
		/// Foldout keys append theIndex, so each actor gets distinct keys, for example "Char0" and
		/// "Char1".
		/// </summary>
		public override void DrawItem(Actor theActor, int theIndex)
		{
			// Draw id
			((IOwnerId<string>)theActor).Id = Field("Actor Id", theActor.Id);

			theActor.AnimSpeed = Field("Animation Speed", theActor.AnimSpeed);
			theActor.WalkSpeed = Field("Walk Speed", theActor.WalkSpeed);
			theActor.RunSpeed = Field("Run Speed", theActor.RunSpeed);
			theActor.WalkOnWindSpeed = Field("Walk on Wind Speed", theActor.WalkOnWindSpeed);
			theActor.WalkProudSpeed = Field("Walk proud Speed", theActor.WalkProudSpeed);
			theActor.WalkHurtSpeed = Field("Walk hurt Speed", theActor.WalkHurtSpeed);
			theActor.StaminaRestDelay = Field("Stamina Rest Delay", theActor.StaminaRestDelay);
			theActor.StartMoney = Field("Start money", theActor.StartMoney);

			theActor.VisibleRange = DrawRange("Visible range", theActor.VisibleRange);
			theActor.AttackRange = DrawRange("Attack range", theActor.AttackRange);
			theActor.FellingRange = DrawRange("Felling range", theActor.FellingRange);
			theActor.MiningRange = DrawRange("Mining range", theActor.MiningRange);
			theActor.CollectRange = DrawRange("Collect range", theActor.CollectRange);

			theActor.StaminaFlowRate = Field("Stamina flow rate", theActor.StaminaFlowRate);
			theActor.DungeonDamageRate = Field("Dungeon damage rate", theActor.DungeonDamageRate);
			theActor.HungerDamageRate = Field("Hunger damage", theActor.HungerDamageRate);

			theActor.RunSatietyRate = Field("Run satiety rate", theActor.RunSatietyRate);
			theActor.AttackSatietyRate = Field("Attack satiety rate", theActor.AttackSatietyRate);
			theActor.DigSatietyRate = Field("Dig satiety rate", theActor.DigSatietyRate);

			// The stun fields are only drawn, and so only editable, while this foldout is open.
			bool affectsFoldout = ShowFoldout("Stun ability");
			if (affectsFoldout)
			{
				theActor.StunChance = Field("Chance %", theActor.StunChance);
				theActor.StunRange = Field("Range", theActor.StunRange);
				theActor.StunDuration = Field("Duration (sec)", theActor.StunDuration);
				theActor.StunCooldown = Field("Cooldown (sec)", theActor.StunCooldown);
			}

			// Draw characteristics
			GEEntity.DrawEntity(this, theActor, "Characteristics", "Char" + theIndex);

			// Draw start items
			GEItemSet.DrawItemSet(this, theActor.StartItems, ref mItemIndex, "Start Items", "Si", mLocalization);

			// Draw animation sounds
			DrawSound(theActor.AnimationSounds, theIndex, ref mAnimationSoundIndex);

			// Draw levels
			bool levels_foldout;
			// Foldout writes its open state into levels_foldout, and the same variable is reused
			// for the profession levels foldout below.
			Foldout("Levels", "Lvls" + theIndex, out levels_foldout);
			if (levels_foldout == true)
			{
				DrawIList<ActorLevel, byte>(theActor.Levels, ref mLevelIndex,
					DrawLevel, GetLevelName,
					"Lvls" + theIndex
					);
			}

			// Draw proffesion levels
			Foldout("Proffesion Levels", "ProfLvls" + theIndex, out levels_foldout);
			if (levels_foldout == true)
			{
				DrawIList<ActorSkillLevel, byte>(theActor.SkillLevels, ref mLevelIndex,
					DraProfLevel, GetProfLevelName,
					"ProfLvls" + theIndex
				);
			}
		}

		private string GetProfLevelName(ActorSkillLevel arg1, int theIndex)
		{
			// Names entries by their 1-based position, so index 0 becomes "Level=1".
			return "Level=" + (theIndex + 1);
		}

		private void DraProfLevel(ActorSkillLevel theLevel, int theIndex)
		{
			// Entry i is labeled with the SkillType whose value is i, so the entries follow the
			// enum's order. Entry 0 gets the name of SkillType value 0, and a value with no enum
			// member prints as its number.
			for (int i = 0; i < theLevel.Count; i++)
			{
				SkillType skillType = (SkillType)i;

				theLevel[i] = Field(skillType.ToString() + " Experience", theLevel[i]);
			}
		}

		private string GetLevelName(ActorLevel theActorLevel, int theIndex)
		{
			// For example, index 2 with Experience 500 gives "Level=3 Exp=500".
			return "Level=" + (theIndex + 1) + " Exp=" + theActorLevel.Experience;
		}

		// Draw actor level
		private void DrawLevel(ActorLevel theLevel, int theIndex)
		{
			theLevel.Experience = Field("Experience", theLevel.Experience);

			// Draw level modificators
            GERpgCharacteristics.DrawCharacteristcis(this, theLevel, ref mLevelModificatorIndex, "Modificators", "LvlMd" + theIndex);
		}

		protected override string GetItemName(Actor theItem)
		{
			string result = base.GetItemName(theItem);

			return result;
		}

		// Draw array
		private void DrawArray(string name, Engine.Storage.Collections.Array<int> theArray)
		{
			// Elements are labeled with the name and their index, such as "name 0". IndentLevel is
			// raised only for the open foldout and restored after the loop.
			bool foldout = ShowFoldout("Array " + name);
			if (foldout == true)
			{
				IndentLevel++;

				for (int i = 0; i < theArray.Count; i++)
				{
					theArray[i] = Field(name + " " + i, theArray[i]);
				}

				IndentLevel--;
			}
		}

		private void DrawSound(IList<AnimationSound> theList, int theIndex, ref int theItemIndex)
		{
			bool animation_sounds_foldout;
			Foldout("Animation sounds", "ass" + theIndex, out animation_sounds_foldout);
			if(animation_sounds_foldout == true)
			{
				DrawIList<AnimationSound, byte>(
					theList, 
					ref theItemIndex, 
					DrawAnimationSound, GetAnimationSoundName,
					"as"
					);
			}
		}

		private string GetAnimationSoundName(AnimationSound theAnimationSound, int theIndex)
		{
			// For example, index 0 with AnimName "Run" and SoundName "step" gives "0 Run =
			// 'step'".
			return theIndex.ToString() + " " + theAnimationSound.AnimName + " = '" + theAnimationSound.SoundName + "'";
		}

		/// <summary>
		/// The chosen animation name is stored as the sound's Id through IOwnerId, and the list
		/// comes from mActorAnimatons, which Load fills.
		/// </summary>
		private void DrawAnimationSound(AnimationSound theAnimationSound, int theIndex)
		{
			((IOwnerId<string>)theAnimationSound).Id = DropDownList("Anim Name", theAnimationSound.AnimName, mActorAnimatons, mActorAnimatons, true);
			theAnimationSound.SoundName = Field("Sound Name", theAnimationSound.SoundName);
			theAnimationSound.Volume = Field("Sound Volume", theAnimationSound.Volume);
			theAnimationSound.Loop = Field("Loop", theAnimationSound.Loop);
			theAnimationSound.Delay = Field("Delay", theAnimationSound.Delay);
		}

		/// <summary>
		/// Linear search that returns the first matching index. It returns 0 when nothing matches
		/// or the array is empty, so a miss looks the same as a match at index 0.
		/// </summary>
		public int GetID(string[] arr, string str)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i] == str)
				{
					return i;
				}
			}

			return 0;
		}

		#region IExplorerNode Members

		public override void Load()
		{
			base.Load();

			// If the prefab or its ActorAnimator is missing, mActorAnimatons keeps its previous
			// value.
			GameObject playerPrefab = Utility.LoadPrefab("Player");
			if(playerPrefab != null)
			{
				ActorAnimator actorAnimator = playerPrefab.GetComponent<ActorAnimator>();
				if(actorAnimator != null)
				{
					mActorAnimatons = actorAnimator.InitializeAnimationNames();
				}
			}
		}

		public override void Save()
		{
			base.Save();
		}

		#endregion
	}
} // namespace Quavetro.Game.Utils

/*
 * Lets the player pick one of four character classes. OnExpose gathers the four serialized
 * CharacterView slots into mCharacters. OnSelectCharacter chooses which character the description
 * and stat labels show, while OnActivateCharacter records the class of a character whose toggle is
 * on. The Ok button is interactable only once a class is recorded, and each Press method sets
 * Result before deactivating the form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Data;
using Quavetro.Game.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using UnityEngine.Serialization;

namespace Quavetro.Game.UI.Forms
{
	public class CharacterChoiceForm : Form
	{
		public const string PrefabName = "CharacterChoice";

		private ActorClass mActorClass = ActorClass.Undefined;
		/// <summary>
		/// None is an alias of Close, and Close is also the initial result.
		/// </summary>
		public enum ActionResult {
			Close,
			Back,
			Ok,
			None = Close
		}
		private ActionResult mResult = ActionResult.Close;
		[SerializeField][FieldName("OkButton")] private Button mOkButton = null;
		[SerializeField][FieldName("Character 0")][FormerlySerializedAs("mCharacter0")] private CharacterView mCharacter0 = null;
		[SerializeField][FieldName("Character 1")][FormerlySerializedAs("mCharacter1")] private CharacterView mCharacter1 = null;
		[SerializeField][FieldName("Character 2")][FormerlySerializedAs("mCharacter2")] private CharacterView mCharacter2 = null;
		[SerializeField][FieldName("Character 3")][FormerlySerializedAs("mCharacter3")] private CharacterView mCharacter3 = null;
		[SerializeField][FieldName("Character Description")] private TextLabel mCharacterDescription = null;
		[SerializeField][FieldName("Character Other")][FormerlySerializedAs("mCharacterAttributes")] private TextLabel mCharacterOther = null;
		[SerializeField][FieldName("Character Hp")] private TextLabel mCharacterHp = null;
		[SerializeField][FieldName("Character Satiety")] private TextLabel mCharacterSatiety = null;
		[SerializeField][FieldName("Character Armor")] private TextLabel mCharacterArmor = null;
		[SerializeField][FieldName("Character Damage")] private TextLabel mCharacterDamage = null;
		/// <summary>
		/// Fixed at four slots; GetCharacter and ResetSelection walk it, and OnDispose nulls its
		/// entries.
		/// </summary>
		private CharacterView[] mCharacters = new CharacterView[4];
		private GameBalance mGameBalance = null;
		private CharacterView mSelectedCharacter = null;

		public CharacterChoiceForm() : base()
		{

		}

		public ActionResult Result {
			get {
				return mResult;
			}
		}

		public bool OkButtonEnable {
			get {
				return mOkButton != null ? mOkButton.interactable : false;
			}
			set {
				if (mOkButton != null) {
					mOkButton.interactable = value;
				}
			}
		}

		public ActorClass ActorClass {
			get {
				return mActorClass;
			}
		}

		protected override void OnExpose()
		{
			base.OnExpose();
			DContainer.TryResolve<GameBalance>(out mGameBalance);
			mCharacters[0] = mCharacter0;
			mCharacters[1] = mCharacter1;
			mCharacters[2] = mCharacter2;
			mCharacters[3] = mCharacter3;
			// Clears any class recorded during an earlier exposure.
			mActorClass = ActorClass.Undefined;
		}

		protected override void OnDispose()
		{
			// Turns off hover and toggles first, because ResetSelection walks mCharacters and the
			// entries are nulled right after.
			ResetSelection();
			mCharacters[0] = null;
			mCharacters[1] = null;
			mCharacters[2] = null;
			mCharacters[3] = null;
			mGameBalance = null;
			mSelectedCharacter = null;
			base.OnDispose();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			UpdateButtons();
			UpdateDescription();
		}

		public CharacterView GetCharacter(int theIndex)
		{
			// Valid indices are 0 to 3; anything else returns null.
			if (theIndex < 0 || theIndex >= mCharacters.Length) {
				return null;
			}
			return mCharacters[theIndex];
		}

		private void ResetSelection()
		{
			int aLen = mCharacters.Length;
			for (int i = 0; i < aLen; ++i) {
				CharacterView aCharacter = mCharacters[i];
				if (aCharacter == null) {
					continue;
				}
				aCharacter.OnHover(false);
				if (aCharacter.Toggle != null) {
					aCharacter.Toggle.isOn = false;
				}
			}
		}

		/// <summary>
		/// With no selected character, every label is emptied. Otherwise the description labels
		/// switch to the character's text ids after their literal text is cleared. The four stat
		/// labels show integer characteristics from the Actors settings entry, keyed by the class
		/// name produced by ToString. If the game balance or that entry is missing, the stat labels
		/// are left empty.
		/// </summary>
		private void UpdateDescription()
		{
			CharacterView aCharacter = mSelectedCharacter;
			if (aCharacter == null) {
				if (mCharacterDescription != null) {
					mCharacterDescription.Text = System.String.Empty;
					mCharacterDescription.TextId = System.String.Empty;
				}
				if (mCharacterOther != null) {
					mCharacterOther.Text = System.String.Empty;
					mCharacterOther.TextId = System.String.Empty;
				}
				if (mCharacterHp != null) {
					mCharacterHp.Text = System.String.Empty;
				}
				if (mCharacterSatiety != null) {
					mCharacterSatiety.Text = System.String.Empty;
				}
				if (mCharacterArmor != null) {
					mCharacterArmor.Text = System.String.Empty;
				}
				if (mCharacterDamage != null) {
					mCharacterDamage.Text = System.String.Empty;
				}
				return;
			}
			Quavetro.Game.Settings.Actor aSetting = mGameBalance != null ? mGameBalance.Actors.Get(aCharacter.ActorClass.ToString()) : null;
			if (mCharacterDescription != null) {
				mCharacterDescription.Text = System.String.Empty;
				mCharacterDescription.TextId = aCharacter.DescriptionId;
			}
			if (mCharacterOther != null) {
				mCharacterOther.Text = System.String.Empty;
				mCharacterOther.TextId = aCharacter.DescriptionOtherId;
			}
			if (mCharacterHp != null) {
				mCharacterHp.Text = aSetting != null ? aSetting.Characteristics.GetIntValue(CharacteristicType.HpMax).ToString() : System.String.Empty;
			}
			if (mCharacterSatiety != null) {
				mCharacterSatiety.Text = aSetting != null ? aSetting.Characteristics.GetIntValue(CharacteristicType.SatietyMax).ToString() : System.String.Empty;
			}
			if (mCharacterArmor != null) {
				mCharacterArmor.Text = aSetting != null ? aSetting.Characteristics.GetIntValue(CharacteristicType.Armor).ToString() : System.String.Empty;
			}
			if (mCharacterDamage != null) {
				mCharacterDamage.Text = aSetting != null ? aSetting.Characteristics.GetIntValue(CharacteristicType.Damage).ToString() : System.String.Empty;
			}
		}

		private void UpdateButtons()
		{
			// Relies on every real class comparing greater than Undefined in the ActorClass enum.
			mOkButton.interactable = mActorClass > ActorClass.Undefined;
		}

		/// <summary>
		/// Only changes which character is described; the recorded class stays as it was.
		/// </summary>
		public void OnSelectCharacter(CharacterView theCharacter)
		{
			mSelectedCharacter = theCharacter;
			UpdateDescription();
			UpdateButtons();
		}

		public void OnActivateCharacter(CharacterView theCharacter)
		{
			// A toggle that is off leaves mActorClass unchanged, so switching a toggle off keeps
			// the class recorded before.
			if (theCharacter != null && theCharacter.Toggle != null && theCharacter.Toggle.isOn) {
				mActorClass = theCharacter.ActorClass;
			}
			UpdateDescription();
			UpdateButtons();
		}

		public void PressOk()
		{
			// Pressing Ok before a class is recorded does nothing, and the form stays open.
			if (mActorClass == ActorClass.Undefined) {
				return;
			}
			mResult = ActionResult.Ok;
			DeactivateSelf();
		}

		public void PressBack()
		{
			mResult = ActionResult.Back;
			DeactivateSelf();
		}

		public void PressClose()
		{
			mResult = ActionResult.Close;
			DeactivateSelf();
		}
	}
}

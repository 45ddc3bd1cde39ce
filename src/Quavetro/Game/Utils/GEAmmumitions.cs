/*
 * Editor node for the ammunition list in the game balance, drawing for each item its image, id,
 * type, effect and characteristics.
 */
using System;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Engine.Collections;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using UnityEngine;
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Quavetro.Game.GameEditor;
using Engine.Localization;

namespace Quavetro.Game.Utils
{
	// Ammunition (arrows, bullets, etc) editor node
	public class GEAmmumitions : GEBaseItems<Ammunition>
	{
		public const string Name = "Ammunitions";

        /// <summary>
        /// Starts at -1 and is passed by ref to the characteristics drawer for every item, so one
        /// value is shared across all rows.
        /// </summary>
        private int mModificatorIndex = -1;

		public GEAmmumitions() : base(Name)
		{
			// Binding mList to the balance list means edits change the live data.
			mList = Kernel.GameBalance.Ammunitions;
			mTitle = Name;
        }

        /// <summary>
        /// The key "MD" plus the row index, such as "MD3", keeps each row's characteristics section
        /// distinct.
        /// </summary>
        public override void DrawItem(Ammunition theAmmunition, int theIndex)
		{
			ItemImageField(theAmmunition.Id);

			((IOwnerId<string>)theAmmunition).Id = Field("ID", theAmmunition.Id);
			theAmmunition.Type = FieldEnum("Type", theAmmunition.Type, true);

			theAmmunition.EffectId = GEEffect.FieldEffect(this, "Effect", theAmmunition.EffectId);

			// Draw characteristics
			GERpgCharacteristics.DrawCharacteristcis(this, theAmmunition.Charactersitics, ref mModificatorIndex, "Characterisitics", "MD" + theIndex);
        }

    } // GEAmmumitions
} // namespace Quavetro.Game.Utils

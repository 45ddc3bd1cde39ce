/*
 * Provides the editor panel for effect balance data, a string-keyed list over
 * Kernel.GameBalance.Effects. DrawItem edits one effect's scalar fields and its characteristics
 * and variables through shared helpers. It also edits four lists of effect ids that are added or
 * removed when the effect begins or ends.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.GameEditor;
using System;
using System.Collections.Generic;
using Quavetro.Game.Base;
using Engine;
using Engine.Common;
using Engine.Localization;


namespace Quavetro.Game.Utils
{
    public class GEEffects : GESortedList<string, Effect>
    {
        protected readonly ILocalization mLocalization;
        
        /// <summary>
        /// If no localization service is resolved, mLocalization stays null and GetItemName shows
        /// only the base label.
        /// </summary>
        public GEEffects(string name) : base(name)
        {
            DContainer.TryResolve(out this.mLocalization);
            this.mList = Kernel.GameBalance.Effects;
            this.mTitle = "Effects";
        }

        /// <summary>
        /// With localization the label becomes the base label, a space, and the localized NameId in
        /// single quotes.
        /// </summary>
        protected override string GetItemName(Effect theEntity) 
        {
            if(this.mLocalization == null)
            {
                return base.GetItemName(theEntity);
            }
            return base.GetItemName(theEntity) + " " + "'" + this.mLocalization.Get(theEntity.NameId) + "'";
        }

        /// <summary>
        /// The ID is written through the IOwnerId&lt;string&gt; interface. Each foldout key joins a
        /// prefix with the effect index, e.g. effect 3 uses "BAF3" for effects added on begin, and
        /// the same string is reused as that list's key.
        /// </summary>
        public override void DrawItem(Effect theEffect, int theIndex)
        {
            ((IOwnerId<string>)theEffect).Id = Field("ID", theEffect.Id);
            theEffect.Type = FieldEnum("Type", theEffect.Type, true);
            theEffect.Duration = Field("Duration [Sec]", theEffect.Duration);
            theEffect.NameId = Field("Name Id", theEffect.NameId);
            theEffect.StackSize = Field("Stack Size", theEffect.StackSize);
            theEffect.SpriteName = Field("Sprite Name", theEffect.SpriteName);
            theEffect.IsPermanent = Field("Is Permanent", theEffect.IsPermanent);
            theEffect.BeginRemoveEffectType = FieldEnum("Remove effects by type on begin", theEffect.BeginRemoveEffectType, true);
            theEffect.EndRemoveEffectType = FieldEnum("Remove effects by type on end", theEffect.EndRemoveEffectType, true);
			
            bool isDraw = false;
            // The characteristic and variable lists keep their selection in fields passed by ref,
            // so the selection carries over between frames.
            GERpgCharacteristics.DrawCharacteristcis(this, theEffect.Characteristics, ref mCharacteristicIndex, "Characteristics", "MD" + theIndex);
            GERpgVariables.DrawVariables(this, theEffect.Variables, ref mVariableIndex, "Variables", "Var" + theIndex);

            Foldout("Addition effect on beginning", "BAF" + theIndex, out isDraw);
            if (isDraw)
            {
                DrawIList(theEffect.BeginAddEffects, "Effect Id", "BAF" + theIndex, string.Empty, ref mBafIndex);
            }

            Foldout("Addition effect on ending", "EAF" + theIndex, out isDraw);
            if (isDraw)
            {
                DrawIList(theEffect.EndAddEffects, "Effect Id", "EAF" + theIndex, string.Empty, ref mEafIndex);
            }

            Foldout("Removable effect on beginning", "BRF" + theIndex, out isDraw);
            if (isDraw)
            {
                DrawIList(theEffect.BeginRemoveEffects, "Effect Id", "BRF" + theIndex, string.Empty, ref mBrfIndex);
            }

            Foldout("Removable effect on ending", "ERF" + theIndex, out isDraw);
            if (isDraw)
            {
                DrawIList(theEffect.EndRemoveEffects, "Effect Id", "ERF" + theIndex, string.Empty, ref mErfIndex);
            }
        }

        /// <summary>
        /// Selection indices for the nested lists start at -1. Each is one field shared by all
        /// effects.
        /// </summary>
        private int mCharacteristicIndex = -1;

        private int mVariableIndex = -1;

        private int mBafIndex = -1;

        private int mEafIndex = -1;

        private int mBrfIndex = -1;

        private int mErfIndex = -1;

    }
}

/*
 * Provides extension methods that let any GEBase editor draw a dropdown for choosing a
 * characteristic by id, and a foldout list of Characteristic entries. Both paths first refresh a
 * cached pair of parallel arrays of ids and names built from Kernel.GameBalance.Characteristics,
 * with a "None" entry at index 0. DrawCharacteristcis stores the calling editor in a static field
 * for the length of the list draw, because the per-item callback DrawCharacteristic receives no
 * editor parameter. The field is cleared afterward, and the callback returns without drawing when
 * it is null.
 */
using System.Collections.Generic;

using UnityEngine;
using Engine;
using Engine.Common;
using Engine.Localization;

using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;

using Characteristic = Quavetro.Game.Rpgs.Characteristic;

namespace Quavetro.Game.GameEditor
{
    public static class GERpgCharacteristics
    {
        static GEBase sBase = null;

        public static ushort FieldCharacteristic(this GEBase theBase, string theName, ushort theCharacteristicId)
        {
            UpdateCharacterisitcList();

            // Choosing the None entry returns ushort.MaxValue, which is the id stored at index 0
            // of the cache.
            return theBase.DropDownList<ushort>(theName, theCharacteristicId, sCharacteristicIds, sCharacteristicNames, true);
        } //FieldCharacteristic

        public static void DrawCharacteristcis(this GEBase theBase, IList<Characteristic> theList, ref int theModificatorIndex, string theFolderName, string theFolderKey)
        {
            sBase = theBase;
            bool anCharacteristicsFoldout = false;

            UpdateCharacterisitcList();
            sBase.Foldout(theFolderName, theFolderKey, out anCharacteristicsFoldout);
            if (anCharacteristicsFoldout)
            {
                sBase.DrawIList<Characteristic, byte>(theList, ref theModificatorIndex, DrawCharacteristic, GetCharacteristicName, theFolderKey, null, null);
            }
            sBase = null;
        } //DrawCharacteristcis

        private static string GetCharacteristicName(Characteristic theCharacteristic, int theIndex)
        {
            // The label uses IntValue even for float characteristics, so a float value appears
            // through its integer property.
            return theCharacteristic.Type + " = " + theCharacteristic.IntValue + " [" + theCharacteristic.Uom + "]";
        }

        static void DrawCharacteristic(Characteristic theCharacteristic, int theIndex)
        {
            if (sBase == null)
                return;

            ((IOwnerId<ushort>)theCharacteristic).Id = sBase.DropDownList<ushort>("Characteristic", theCharacteristic.Id, sCharacteristicIds, sCharacteristicNames, true);

            string label = "Value";
            // The unit suffix is added only when Data is set, and float editing also needs Data
            // whose ValueType is Float; otherwise the integer field is drawn.
            if (theCharacteristic.Data != null)
                label += " [" + Quavetro.Game.Settings.Characteristic.GetUomText(theCharacteristic.Data.Uom) + "]";

            if (theCharacteristic.Data != null && theCharacteristic.Data.ValueType == CharValueType.Float)
                theCharacteristic.FloatValue = sBase.Field<float>(label, theCharacteristic.FloatValue);
            else
                theCharacteristic.IntValue = sBase.Field<int>(label, theCharacteristic.IntValue);
        }

        private static void UpdateCharacterisitcList()
        {
            CharacteristicSettings aSettings = Kernel.GameBalance.Characteristics;
            // The arrays start empty, so the first call compares -1 with a count of zero or more
            // and always builds them. For example, 3 settings give arrays of length 4, and later
            // calls see 4 - 1 == 3 and return early.
            if (sCharacteristicIds.Length - 1 == aSettings.Count) return;

            List<ushort> anIds = new List<ushort>();
            List<string> aNames = new List<string>();
            // Index 0 is the None entry, with ushort.MaxValue as its id.
            anIds.Add(ushort.MaxValue);
            aNames.Add("None");
            for (int i = 0; i < aSettings.Count; ++i)
            {
                anIds.Add(aSettings[i].Id);
                aNames.Add(aSettings[i].Name);
            } //for
            sCharacteristicIds = anIds.ToArray();
            sCharacteristicNames = aNames.ToArray();
        } //UpdateCharacterisitcList

        /// <summary>
        /// These are parallel arrays: entry i of the ids belongs to entry i of the names.
        /// </summary>
        static ushort[] sCharacteristicIds = new ushort[0];
        static string[] sCharacteristicNames = new string[0];
    } //GERpgCharacteristics
} //Quavetro.Game.GameEditor

/*
 * Edits the characteristic table in the game balance and can export it as a C# enum source file.
 * The top menu adds a Save Enum button after the base menu, and a click rewrites the enum file
 * from the current list. DrawItem shows the min and max fields as float or int according to the
 * value type.
 */
using Quavetro.Game.Settings;
using Engine;
using Engine.Localization;
using System;
using System.IO;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GECharacteristics : GESortedList<ushort, Characteristic>
    {
        /// <summary>
        /// Null when TryResolve finds no ILocalization; GetItemName then falls back to the base
        /// name.
        /// </summary>
        protected readonly ILocalization mLocalization;

        public GECharacteristics(string name) : base(name)
        {
            DContainer.TryResolve<ILocalization>(out mLocalization);
            mList = Kernel.GameBalance.Characteristics;
            mTitle = "Characterisctics";
        }

        protected override void OnDrawTopMenu()
        {
            base.OnDrawTopMenu();

            if (GUILayout.Button("Save Enum", GEMain.buttonsSkin.button))
                SaveCharacteristicEnum();
        }

        protected override string GetItemName(Characteristic theCharacteristic)
        {
            // Without localization the title stays the base name; otherwise it adds the
            // characteristic name and, in brackets, the unit text from GetUomText.
            if (mLocalization == null)
                return base.GetItemName(theCharacteristic);
            return base.GetItemName(theCharacteristic) + "  " + theCharacteristic.Name + " [" + Characteristic.GetUomText(theCharacteristic.Uom) + "]";
        }

        public override void DrawItem(Characteristic theCharacteristic, int theIndex)
        {
            ((Engine.Common.IOwnerId<ushort>)theCharacteristic).Id = Field("Id", theCharacteristic.Id);
            theCharacteristic.Name = Field("Name", theCharacteristic.Name);
            theCharacteristic.ValueType = FieldEnum("Value Type", theCharacteristic.ValueType, true);
            theCharacteristic.Uom = FieldEnum("Unit of measurement", theCharacteristic.Uom, true);
            theCharacteristic.UomText = Field("Unit of measurement text", theCharacteristic.UomText);
            theCharacteristic.ShowSign = Field("Show Sign", theCharacteristic.ShowSign);
            theCharacteristic.TextId = Field("Name Id", theCharacteristic.TextId);

            // Only the float pair or the int pair is shown, chosen by value type; the other pair
            // is left unchanged, so switching type keeps its old values.
            if (theCharacteristic.ValueType == CharValueType.Float)
                theCharacteristic.MinFloatValue = Field("Min Value", theCharacteristic.MinFloatValue);
            else
                theCharacteristic.MinIntValue = Field("Min Value", theCharacteristic.MinIntValue);

            if (theCharacteristic.ValueType == CharValueType.Float)
                theCharacteristic.MaxFloatValue = Field("Max Value", theCharacteristic.MaxFloatValue);
            else
                theCharacteristic.MaxIntValue = Field("Max Value", theCharacteristic.MaxIntValue);
        }

        protected void SaveCharacteristicEnum()
        {
            // The path is fixed under Application.dataPath, and StreamWriter overwrites any file
            // already there.
            string theMachineConfigUrl = Application.dataPath + "/Scripts/Quavetro/Game/Settings/Characteristics/Characteristics.cs";
            Debug.Log(theMachineConfigUrl);

            using (StreamWriter theFile = new System.IO.StreamWriter(theMachineConfigUrl))
            {
                theFile.WriteLine("namespace Quavetro.Game.Settings");
                theFile.WriteLine("{");
                theFile.WriteLine("\t//Auto generate from CharacteristicSettings.txt");
                theFile.WriteLine("\tpublic enum CharacteristicType");
                theFile.WriteLine("\t{");
                // None is pinned to ushort.MaxValue ahead of the listed entries.
                theFile.WriteLine("\t\tNone = ushort.MaxValue,");
                var itemCount = mList.Count;
                // Entries are written in list index order as Name = Id, e.g. Name Strength with Id
                // 3 gives "Strength = 3,". The names must be valid, distinct C# identifiers for
                // the generated file to compile.
                for (var i = 0; i < itemCount; i++)
                {
                    var item = mList.GetByIndex(i);
                    theFile.Write("\t\t");
                    theFile.Write(item.Name);
                    theFile.Write(" = ");
                    theFile.Write((int)item.Id);
                    theFile.WriteLine(",");
                }
                theFile.WriteLine("\t}");
                theFile.WriteLine("}");
                theFile.Flush();
            }
        }
    }
}

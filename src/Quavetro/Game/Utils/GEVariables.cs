/*
 * An editor panel for the ushort-keyed variable records in the game balance. It draws the id, name
 * id and two characteristic references for each item. A "Save Enum" button regenerates a C# source
 * file declaring the VariableType enum from the current list.
 */
using System.IO;
using Quavetro.Game.Settings;
using UnityEngine;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GEVariables : GESortedList<ushort, Variable>
    {
        protected readonly Engine.Localization.ILocalization mLocalization;

        public GEVariables(string name)
            : base(name)
        {
            Engine.DContainer.TryResolve(out mLocalization);
            mList = Kernel.GameBalance.Variables;
            mTitle = "Variables";
        }

        protected override void OnDrawTopMenu()
        {
            base.OnDrawTopMenu();

            if (GUILayout.Button("Save Enum", GEMain.buttonsSkin.button))
            {
                SaveVariableEnum();
            }
        }

        /// <summary>
        /// With localization present the label gains the variable's Type. Without it, only the base
        /// name is shown.
        /// </summary>
        protected override string GetItemName(Variable theVariable)
        {
            if (mLocalization == null)
                return base.GetItemName(theVariable);
            return base.GetItemName(theVariable) + "  " + theVariable.Type;
        }

        public override void DrawItem(Variable theVariable, int theIndex)
        {
            ((Engine.Common.IOwnerId<ushort>)theVariable).Id = Field<ushort>("Id", theVariable.Id);
            theVariable.TextId      = Field<string>("Name Id", theVariable.TextId);
            // Both characteristic references are edited through the shared picker in
            // GERpgCharacteristics, which receives this panel as its drawing host.
            theVariable.MaxCharId   = GameEditor.GERpgCharacteristics.FieldCharacteristic(this, "Max Characteristic", theVariable.MaxCharId);
            theVariable.RateCharId  = GameEditor.GERpgCharacteristics.FieldCharacteristic(this, "Rate Characteristic", theVariable.RateCharId);
        }

        /// <summary>
        /// StreamWriter replaces any existing file at the path. None is written first as
        /// ushort.MaxValue, then one member per variable in list index order. For example, a
        /// variable named Gold with Id 3 becomes "Gold = 3,", and C# accepts the trailing comma on
        /// the last member.
        /// </summary>
        protected void SaveVariableEnum()
        {
            string aPath = Application.dataPath + "/Scripts/Quavetro/Game/Settings/Variables/Variables.cs";
            Debug.Log(aPath);

            using (StreamWriter aFile = new StreamWriter(aPath))
            {
                aFile.WriteLine("namespace Quavetro.Game.Settings");
                aFile.WriteLine("{");
                aFile.WriteLine("	//Auto generate from VariableSettings.txt");
                aFile.WriteLine("	public enum VariableType");
                aFile.WriteLine("	{");
                aFile.WriteLine("		None = ushort.MaxValue,");
                var aCount = mList.Count;
                for (int i = 0; i < aCount; i++)
                {
                    var aVariable = mList.GetByIndex(i);
                    aFile.Write("		");
                    aFile.Write(aVariable.Name);
                    aFile.Write(" = ");
                    aFile.Write(aVariable.Id);
                    aFile.WriteLine(",");
                }
                aFile.WriteLine("	}");
                aFile.WriteLine("}");
                aFile.Flush();
            }
        }
    }
}

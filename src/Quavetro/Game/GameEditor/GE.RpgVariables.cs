/*
 * Draws a foldout that, when open, lists RPG variables for editing through the base's generic list
 * drawer, using one row callback and one label callback. The base is held in a static field only
 * during DrawVariables, so that the callbacks, which receive just the variable and its index, can
 * reach it.
 */
using System.Collections.Generic;

using Engine;
using Engine.Common;

using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.GameEditor
{
    public static class GERpgVariables
    {
        static GEBase sBase = null;

        public static void DrawVariables(this GEBase theBase, IList<Variable> theList, ref int theModificatorIndex, string theFolderName, string theFolderKey)
        {
            sBase = theBase;
            bool anCharacteristicsFoldout = false;

            sBase.Foldout(theFolderName, theFolderKey, out anCharacteristicsFoldout);
            if (anCharacteristicsFoldout)
            {
                // No copy callback is passed, and theFolderKey doubles as the list's key prefix.
                sBase.DrawIList<Variable, byte>(theList, ref theModificatorIndex, DrawVariable, GetVariableName, theFolderKey, null, null);
            }
            sBase = null;
        } //DrawVariables

        private static string GetVariableName(Variable theCharacteristic, int theIndex)
        {
            return theCharacteristic.Type + " = " + theCharacteristic.Value;
        }

        static void DrawVariable(Variable theCharacteristic, int theIndex)
        {
            // When called outside DrawVariables, the row draws nothing.
            if (sBase == null)
                return;

            IOwnerId<ushort> anOwner = theCharacteristic;
            anOwner.Id = sBase.Field<ushort>("Id", anOwner.Id);
            anOwner.Id = (ushort)sBase.FieldEnum<VariableType>("Characteristic", theCharacteristic.Type);
            string label = "Value";
            // The value is edited through an int field, so only whole values can be entered.
            theCharacteristic.Value = (FixFloat)sBase.Field<int>(label, (int)theCharacteristic.Value);
        }
    } //GERpgVariables
} //Quavetro.Game.GameEditor

/*
 * Draws an entity's characteristics in a foldout as editable fields, one per characteristic that
 * has data, using a float or int field depending on its value type. Each value is read from the
 * entity, shown, and written back with SetValue on every draw, so edits apply at once.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using UnityEngine;
using Engine.Common;

namespace Quavetro.Game.GameEditor
{
    public static class GEEntity
    {
        public static void DrawEntity(this GEBase theBase, Entity theEntity, string theFolderName, string theFolderKey)
        {
            bool isDraw;
            theBase.Foldout(theFolderName, theFolderKey, out isDraw);
            // Nothing is drawn when the foldout is closed or the entity has no description list.
            if (isDraw && theEntity.Description != null)
            {
                // The indent and the vertical group are opened and closed inside this branch, so
                // they always balance.
                theBase.IndentLevel++;
                GUILayout.BeginVertical();
                for (int i = 0; i < theEntity.Description.Count; ++i)
                {
                    EntityCharacteristic entityCharacteristic = theEntity.Description[i];
                    if (entityCharacteristic.Data == null) {
                        continue;
                    }
                    string title = entityCharacteristic.Type.ToString();
                    title = title + " [" + Characteristic.GetUomText(entityCharacteristic.Data.Uom) + "]";
                    // Any value type other than Float is edited as an int.
                    if (entityCharacteristic.Data.ValueType == Settings.CharValueType.Float)
                    {
                        float value;
                        theEntity.TryGetValue(entityCharacteristic.Id, out value);
                        value = theBase.Field(title, value);
                        theEntity.SetValue(entityCharacteristic.Id, value);
                    }
                    else
                    {
                        int value;
                        theEntity.TryGetValue(entityCharacteristic.Id, out value);
                        value = theBase.Field(title, value);
                        theEntity.SetValue(entityCharacteristic.Id, value);
                    }
                }
                GUILayout.EndVertical();
                theBase.IndentLevel--;
            }
        }
    }
}

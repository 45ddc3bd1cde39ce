/*
 * Draws an effect picker for the game editor: FieldEffect refreshes a static id cache from the
 * balance effects, then shows it in a dropdown that uses the ids as both values and labels.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.GameEditor
{
    public static class GEEffect
    {
        private static string[] sEffectIds = new string[]{};
        public static string FieldEffect(this GEBase theBase, string theName, string theEffectId)
        {
            UpdateCharacterisitcList(); 
            return theBase.DropDownList(theName, theEffectId, sEffectIds, sEffectIds);
        }

        private static void UpdateCharacterisitcList()
        {
            EffectSettings settings = Kernel.GameBalance.Effects;
            
            // The cache is one "NULL" entry plus each effect id, so it is rebuilt when its length
            // minus one differs from the effect count; the empty starting array gives -1, which
            // forces the first build.
            if((sEffectIds.Length - 1) == settings.Count)
            {
                return;
            }
            
            List<string> effectsIdTmp = new List<string>();
            List<string> effectsNameTmp = new List<string>();
            
            effectsIdTmp.Add("NULL");
            effectsNameTmp.Add("None");
			for (var index = 0; index < settings.Count; ++index)
			{
				Effect characteristic = settings[index];
				effectsIdTmp.Add(characteristic.Id);
                effectsNameTmp.Add(characteristic.Name);
			}
            sEffectIds = effectsIdTmp.ToArray();
        }
    }
}

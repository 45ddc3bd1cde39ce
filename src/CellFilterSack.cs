/*
 * Lets a cell accept a dropped pack only when the pack's item type is in the inspector-set list. A
 * null pack or an unset list refuses the drop.
 */
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Quavetro.Game.UI.CellView))]
[RequireComponent(typeof(Quavetro.Game.UI.CellTransfer))]
public class CellFilterSack : Quavetro.Game.UI.CellFilter
{
    [SerializeField] [FormerlySerializedAs("filterTypes")] private ItemType[] itemTypes;
    
    public override bool DropFilter(Quavetro.Game.UI.CellTransfer theTransfer, Pack thePack)
    {
        if (thePack == null || itemTypes == null)
        {
            return false;
        }
        // The CanDrop flag is not read here, so only the type list decides.
        for (int i = 0; i < itemTypes.Length; i++)
        {
            if (thePack.Type == itemTypes[i])
            {
                return true;
            }
        }
        return false;
    }
}

/*
 * Accepts castle weapons into a cell by their position in a list: a weapon id is allowed only
 * while its index does not exceed the current castle level.
 */
using System.Collections.Generic;
using Quavetro.Game.Packs;
using UnityEngine;

namespace Quavetro.Game.UI.Castel
{
    [RequireComponent(typeof(CellTransfer))]
    [RequireComponent(typeof(CellView))]
    public class CellFilterCastleWeapon : CellFilter
    {
        [SerializeField] private List<string> weaponIds = new List<string>();
        private int castleLevel;

        public List<string> WeaponIds { get { return weaponIds; } }
        public int CastleLevel { get { return castleLevel;  } set { castleLevel = value;  } }

		public override bool DropFilter(CellTransfer theTransfer, Pack thePack)
        {
            if (!mCanDrop ||thePack == null)
            {
                return false;
            }
            int index = weaponIds.IndexOf(thePack.ItemId);

            // Example: ids [a, b, c] with CastleLevel 1 accept a and b but not c. An unlisted id
            // gives index -1 and is refused.
            if (index >= 0 && index <= castleLevel)
            {
                return true;
            }
            return false;
        }
        public void SetWeaponIds(string[] ids)
        {
            weaponIds.Clear();
            weaponIds.AddRange(ids);
        }
    }
}

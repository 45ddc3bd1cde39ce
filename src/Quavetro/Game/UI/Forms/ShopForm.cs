/*
 * Puts the player's shop storage into a serialized shopfront panel. The game session is resolved
 * once, in the constructor. Each time the form is exposed, UpdateStorages runs: it takes the
 * player's shop storage, resorts and defragments it, and assigns it to the panel. It does nothing
 * if there is no player, no inventory or no panel.
 */
namespace Quavetro.Game.UI.Forms
{
    using Engine;
    using Engine.Attributes;
    using Engine.UI.Forms;
    using Players;
    using Session;
    using Shop;
    using UnityEngine;

    public class ShopForm : Form
    {
        #region Constants

        public const string PrefabName = "Shop";

        #endregion

        #region Fields
       
        [SerializeField]
        [FieldName("Ammunition Panel")]
        private Shopfront mAmmunitionPanel;
 
        /// <summary>
        /// Set in the constructor and never replaced, so every refresh reads through the same
        /// session instance.
        /// </summary>
        private readonly IGameSession mGameSession;

        #endregion
        public ShopForm()
        {
            mGameSession = DContainer.Resolve<IGameSession>();
        }

        #region Form overrides
        protected override void OnExpose()
        {
            base.OnExpose();
            UpdateStorages();
        }

        #endregion

        #region Public and override methods

        public void UpdateStorages()
        {
            Player player = mGameSession.Actors.Player;
            if (player == null)
            {
                return;
            }
            if (player.Inventory == null)
            {
                return;
            }
            if (mAmmunitionPanel != null)
            {
                // The steps run in a fixed order: resort the stacks, then defragment, then assign.
                // The panel only receives the storage after both steps have run.
                var storage =player.Inventory.GetStorage(Inventories.Inventory.StorageType.Shop);
                player.Inventory.ResortStorageStacks(storage);
                storage.Defragmentation();
                mAmmunitionPanel.Storage = storage;
            }
        }
        #endregion
    }
}

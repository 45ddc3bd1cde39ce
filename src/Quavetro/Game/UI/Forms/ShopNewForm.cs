/*
 * Shows the shop storage in a shopfront panel next to a bag view of the player's inventory. The
 * game session is resolved on expose and cleared on dispose. Also on expose, every CellTransfer
 * under the bag panel is switched off. Activation binds the bag view to the player and then
 * refreshes the shop panel through UpdateStorage. UpdateStorage reads the session without a null
 * check, so it must run between expose and dispose.
 */
namespace Quavetro.Game.UI.Forms
{
    using Engine;
    using Engine.Attributes;
    using Engine.UI.Forms;
    using Hero;
    using Players;
    using Session;
    using Shop;
    using Storages;
    using UnityEngine;

    public class ShopNewForm : Form
    {
        #region Constants

        public const string PrefabName = "Shop";

        #endregion

        #region Fields

        /// <summary>
        /// Not readonly: it is assigned in OnExpose and set back to null in OnDispose.
        /// </summary>
        private IGameSession mGameSession;

        [SerializeField]
        [FieldName("Shop Panel")]
        private Shopfront mPanel;
        
        [SerializeField]
        [FieldName("Inentory Panel")]
        private BagsView mSackPanel;

        #endregion

        #region Form overrides

        protected override void OnExpose()
        {
            base.OnExpose();

            mGameSession = DContainer.Resolve<IGameSession>();    

            // disallow moving from player inventory in sell dialog
            if (mSackPanel != null)
            {
                // Passing true also collects components on inactive children, so hidden cells are
                // disabled as well.
                var transfers = mSackPanel.GetComponentsInChildren<CellTransfer>(true);
                foreach (var item in transfers)
                {
                    item.enabled = false;
                }
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mGameSession = null;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // If the session is null at this point, the bag view is given a null actor.
            var player = mGameSession != null ? mGameSession.Actors.Player : null;

            if (mSackPanel != null)
            {
                mSackPanel.Actor = player;
            }

            UpdateStorage();
        }

        #endregion

        #region Public and override methods

        public void UpdateStorage()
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
            if (mPanel != null)
            {
                // The storage is resorted and then defragmented before the panel is given it.
                var storage = player.Inventory.GetStorage(Inventories.Inventory.StorageType.Shop);
                player.Inventory.ResortStorageStacks(storage);
                storage.Defragmentation();
                mPanel.Storage = storage;
            }
        }

        #endregion
    }
}

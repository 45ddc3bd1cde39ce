/*
 * Shows a chest's storage through a StorageView and gives each cell the player's tag evaluation
 * and a description that includes the buy cost. The game session is resolved in the constructor.
 * It is used both when the form is exposed and whenever a cell description is built. PressBuild
 * sets Result to true and closes the form.
 */
using System;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Localization;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Data;
using Quavetro.Game.UI;
using Quavetro.Game.Storages;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.UI.Forms
{
    public class ChestForm : Form
    {
        public const string PrefabName = "Chest";

        [SerializeField] [FieldName("Storage Component")] private StorageView mStorageComponent = null;

        private bool mResult = false;
        private IGameSession mGameSession = null;

        public ChestForm() {
            DContainer.TryResolve(out mGameSession);
        }

        public bool Result {
            get { return mResult; }
        }

        public Storage Storage {
            get { return mStorageComponent != null ? mStorageComponent.Storage : null; }
            set {
                if (mStorageComponent != null) {
                    mStorageComponent.Storage = value;
                }
            }
        }

        protected override void OnExpose() {
            base.OnExpose();
            mStorageComponent.Foreach((CellView theCell) => {
                theCell.TagHandler = mGameSession.Actors.Player.EvalTag;
                theCell.SetDescriptionHandler(GetCellDescription);
            });
        }

        protected override void OnDispose() {
            // Detaches the handlers attached in OnExpose so that cells no longer call into this
            // form or the player.
            mStorageComponent.Foreach((CellView theCell) => {
                theCell.TagHandler = null;
                theCell.SetDescriptionHandler(null);
            });
        }

        //- Methods ---------------------------------------------------------------

        public void PressBuild() {
            mResult = true;
            DeactivateSelf();
        }

        /// <summary>
        /// Returns an empty string for a missing cell or pack. Otherwise it appends a line holding
        /// the {COST_COUNT_1} placeholder and the player's buy cost for the item, wrapped in color
        /// and coin-sprite rich-text tags.
        /// </summary>
        private string GetCellDescription(CellView theCell) {
            if (theCell == null || theCell.Pack == null) {
                return String.Empty;
            }
            Pack aPack = theCell.Pack;
            int aPrice = mGameSession.Actors.Player.GetBuyItemCost(aPack.Item);
            string aResult = aPack.GetItemDescription();
            aResult += "\n{COST_COUNT_1}: <#FECA42>" + aPrice + "</color> <sprite name=\"coins\">";
            return aResult;
        }
    }
}

/*
 * Drives a minibuilding's production panel. It shows how many source items the actor owns, how
 * full the building's product cell is, and a progress bar and gear while producing; it also
 * handles the start and stop buttons. The Actor, Building and Product setters mark the state
 * dirty, and OnUpdateState rebuilds every view from those three. The Building setter moves the
 * ProduceEvent subscription, so each produce event from the current building invalidates the
 * panel. A one-second TimeQuant, ticked from Update, runs only while this product's source sits in
 * the building and keeps the progress fill current. StartProduction moves one source item from the
 * actor into the building; StopProduction returns the source and any finished products to the
 * actor.
 */
using System;
using Engine.Attributes;
using Engine.Common;
using Engine.Components.Extenstions;
using Engine.UI;
using Engine.UI.Components;
using Quavetro.Game.Buildings;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Building = Quavetro.Game.Buildings.Building;
using Quavetro.Game.Storages;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;


namespace Quavetro.Game.UI.Minibuilding
{
    public class MinibuildingProductPanel : StatePanel {

        //@ {Component

        //! Компонент включает информацию о стоимости действия
        [SerializeField, FieldName("Description")]
        protected TextLabel mDescriptionLabel;

        //! Компонент включает иконку информации о исходном предмете
        [FormerlySerializedAs("mItemComponents")]
        [SerializeField]
        protected ItemView[] mItemViews;

        //! Компонент кнопки запуска производства
        [SerializeField, FieldName("Start Button")]
        protected Button mStartButton;

        //! Компонент кнопки остановки производства
        [SerializeField, FieldName("Stop Button")]
        protected Button mStopButton;

        //! Компонент шестерни отображает когда происходит производство
        [SerializeField, FieldName("Gear")]
        protected GameObject mGearObject;

        //! Компонент прогресса производства
        [SerializeField, FieldName("Production Progress")]
        protected Image mProductionProgress;

        //! Компонент затенения продукта в слоте
        [SerializeField, FieldName("Product overlay")]
        protected GameObject mProductOverlayObject;

        //@}

        [Serializable]
        public class ComponentEvent : UnityEngine.Events.UnityEvent { }

        //! Событие начала производства
        /*!
 \attention Данное событие вызывается обок-сом внтури даного класса в методе StartProduction.
 */
        [SerializeField, EventName("Start Production Event")]
        private ComponentEvent mStartEvent = new ComponentEvent();

        //! Событие остановки производства
        /*!
 \attention Данное событие вызывается обок-сом внтури даного класса в методе StopProduction.
 */
        [SerializeField, EventName("Stop Production Event")]
        private ComponentEvent mStopEvent = new ComponentEvent();

        //@}

        //@{ Data
        protected Actor mActor = null;
        protected Building mBuilding = null;
        protected BuildingProduct mProduct = null;
        //@}

        //@{ Properties
        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (mActor != value)
                {
                    mActor = value;
                    mInvalidState = true;
                }
            }
        }

     
        /// <summary>
        /// Compares references so the subscription moves only when a different building is
        /// assigned; the old building is unsubscribed first, so a replaced building can no longer
        /// invalidate this panel.
        /// </summary>
        public Building Building
        {
            get { return mBuilding; }
            set
            {
                if (!ReferenceEquals(mBuilding, value))
                {
                    if (mBuilding != null)
                    {
                        mBuilding.ProduceEvent -= OnBuildingProduction;
                    }
                    mBuilding = value;
                    if (mBuilding != null)
                    {
                        mBuilding.ProduceEvent += OnBuildingProduction;
                    }
                    mInvalidState = true;
                }
            }
        }

        public BuildingProduct Product
        {
            get { return mProduct; }
            set
            {
                if (mProduct != value)
                {
                    mProduct = value;
                    mInvalidState = true;
                }}
        }

        /// <summary>
        /// Reads and writes literal label text; without a label it returns empty and ignores
        /// writes. DescriptionId does the same with a text id.
        /// </summary>
        public string Description
        {
            get
            {
                return mDescriptionLabel != null ? mDescriptionLabel.Text : string.Empty;
            }
            set
            {
                if (mDescriptionLabel != null)
                {
                    mDescriptionLabel.Text = value;
                }
            }
        }

        public string DescriptionId
        {
            get
            {
                return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty;
            }
            set
            {
                if (mDescriptionLabel != null)
                {
                    mDescriptionLabel.TextId = value;
                }
            }
        }

        #region FormControl handlers

        //! Таймер обновления состояния ременя постройки
        protected TimeQuant mQuant = new TimeQuant(1f, false);

        //@}
        protected override void OnExpose()
        {
            base.OnExpose();
            // Exposing starts clean: no refresh is pending until a setter, a produce event or
            // InvalidateState raises the flag again.
            mInvalidState = false;
            mQuant.Expose();
            // The tick handler is attached on each expose, and the quant is disposed in OnDispose.
            mQuant.QuantEvent += OnQuantUpdate;
            // A one-second period refreshes the progress fill about once a second while the quant
            // runs.
            mQuant.Period = 1f;

            if (mItemViews != null)
            {
                // Item views are exposed together with the panel and disposed together with it in
                // OnDispose.
                foreach (var aItemView in mItemViews)
                {
                    aItemView.Expose();
                }
            }
            
        }
        protected override void OnDispose()
        {
            base.OnDispose();
            mActor = null;
            mProduct = null;
            if (mBuilding != null)
            {
                // Unsubscribes directly instead of going through the setter, so disposal does not
                // raise the dirty flag.
                mBuilding.ProduceEvent -= OnBuildingProduction;
                mBuilding = null;
            }
            mQuant.Dispose();
            if (mItemViews != null)
            {
                foreach (var aItemView in mItemViews)
                {
                    aItemView.Dispose();
                }
            }
        }
        protected override void Update()
        {
            base.Update();
            // The quant advances only by frame time from this panel's Update.
            mQuant.Update(Time.deltaTime);
        }
        #endregion

        #region UpdateState methods
        protected override void OnUpdateState()
        {
            int aMaterial = mActor != null && mProduct != null ? mActor.GetItemCount(mProduct.SourceId) : 0;
            int aProduct = mBuilding != null ? mBuilding.ProductCell.ItemCount : 0;
            // Capacity of cell index 1, shown as the denominator of the product label.
            int aProductCapacity = mBuilding != null ? mBuilding.GetCellCapacity(1) : 0;
            bool aCanManufacture = aMaterial > 0;


            bool aIsProduction = mProduct != null
                                 && mBuilding != null
                                 && mProduct.SourceId == mBuilding.SourceCell.ItemId;

            // True whenever the product cell holds anything, even if the source cell holds another
            // item; this keeps Stop usable for collecting leftover output.
            bool aInProduction = mBuilding != null
                                 && !mBuilding.ProductCell.IsEmpty;
            // The progress timer runs only while this product's source is in the building.
            if (aIsProduction)
            {
                mQuant.Start();
            }
            else
            {
                mQuant.Stop();
            }

            if (mItemViews != null)
            {
                var aItemView = mItemViews.Length > 0 ? mItemViews[0] : null;
                if (aItemView != null)
                {
                    aItemView.ItemId = mProduct != null ? mProduct.SourceId : "NULL";
                    // The label always reads count/1, because StartProduction moves exactly one
                    // source item. Example: the actor holds 3, so it shows "3/1" in green; with 0
                    // it shows "0/1" in red. The label is hidden while producing.
                    aItemView.LabelText = string.Format("{0}/{1}", aMaterial, 1);
                    aItemView.LabelColor = aCanManufacture ? Color.green : Color.red;
                    aItemView.LabelEnabled = !aIsProduction;
                }

                aItemView = mItemViews.Length > 1 ? mItemViews[1] : null;
                if (aItemView != null)
                {
                    aItemView.ItemId = mProduct != null ? mProduct.ProductId : "NULL";
                    // Example: 2 finished items with capacity 5 shows "2/5"; when not producing,
                    // the label is empty and hidden.
                    aItemView.LabelText = aIsProduction? string.Format("{0}/{1}", aProduct, aProductCapacity): string.Empty;
                    aItemView.LabelEnabled = aIsProduction;
                }
            }

            // The overlay is shown when not producing; SetActive runs only when the current state
            // is the opposite of the wanted one.
            if (mProductOverlayObject != null && mProductOverlayObject.activeSelf == aIsProduction)
            {
                mProductOverlayObject.SetActive(!aIsProduction);
            }
            if (mStartButton != null)
            {
                // Start is enabled only when the actor has material and the building isn't already
                // producing this product.
                mStartButton.interactable = aCanManufacture && !aIsProduction; //!< Может производить
            }
            if (mStopButton != null) {
                mStopButton.interactable = aIsProduction || aInProduction; //!< Может остановить
            }
            if (mGearObject != null && mGearObject.activeSelf != aIsProduction)
            {
                mGearObject.SetActive(aIsProduction);
            }
            if (mProductionProgress != null && mProductionProgress.enabled != aIsProduction)
            {
                mProductionProgress.enabled = aIsProduction;
                // The fill is set here only when the bar's enabled state flips; while running,
                // OnQuantUpdate keeps it current.
                mProductionProgress.fillAmount = mBuilding != null ? mBuilding.ManufactureRatio : 0f;
            }
        }
        #endregion

        #region Mustering methods

        /// <summary>
        /// Returns false with nothing moved when product, building or actor is missing, or when the
        /// actor has no non-empty cell holding the source item.
        /// </summary>
        public bool StartProduction()
        {
            if (mProduct == null || mBuilding == null || mActor == null)
                return false;

            string aSourceItemId = mProduct.SourceId;

            // Find returns the actor's cell whose item id matches the source id, or null when none
            // matches.
            Cell aCell = mActor.Find<Item>(theItem => theItem.Id == aSourceItemId);
            if (aCell == null || aCell.IsEmpty)
                return false;

            // Если есть во входящем слоте пак, отправляем его обратно акталу
            if (!mBuilding.SourceCell.IsEmpty)
            {
                var aInPack = mBuilding.SourceCell.Pack;
                // AddRef keeps the pack alive while RemovePack detaches it and the actor takes it;
                // ReleaseRef then drops this temporary reference.
                aInPack.AddRef();
                mBuilding.SourceCell.RemovePack();
                mActor.AddPack(aInPack);
                aInPack.ReleaseRef();
            }

            // SubPack(1) splits one unit off the actor's stack to become the building's input.
            var aPack =  aCell.SubPack(1);
            mBuilding.SourceCell.SetPack(aPack);

            // Invalidate first so the listeners of the start event see a panel already marked for
            // refresh.
            InvalidateState();
            mStartEvent.Invoke();
            return true;
        }


        /// <summary>
        /// Returns false when data is missing; otherwise it empties the source cell and then the
        /// product cell into the actor, and raises the stop event even when both cells were empty.
        /// </summary>
        public bool StopProduction()
        {
            if (mProduct == null || mBuilding == null || mActor == null)
                return false;

            // Возвращаем в актора предметы во входящем слоте
            var aCell = mBuilding.SourceCell;
            if (!aCell.IsEmpty)
            {
                var aOutPack = aCell.Pack;
                aOutPack.AddRef();
                aCell.RemovePack();
                // AddOrDropPack lets a full actor still take back the pack, by dropping it, so the
                // cell is always emptied.
                mActor.AddOrDropPack(aOutPack);
                aOutPack.ReleaseRef();
            }

            // Если есть готовый продукт во выходящем слоте - перемещаем в актора,
            // если есть место или выбрасываем если нет
            aCell = mBuilding.ProductCell;
            if (!aCell.IsEmpty)
            {
                var aOutPack = aCell.Pack;
                aOutPack.AddRef();
                aCell.RemovePack();
                mActor.AddOrDropPack(aOutPack);
                aOutPack.ReleaseRef();
            }

            InvalidateState();
            mStopEvent.Invoke();
            return true;
        }
        #endregion

        #region COMPONENT event handlers
        private void OnQuantUpdate(float theDelta)
        {
            if (mProductionProgress != null)
            {
                // Fill follows the building's ManufactureRatio on each tick, and drops to 0 with
                // no building.
                mProductionProgress.fillAmount = mBuilding != null ? mBuilding.ManufactureRatio : 0f;
            }
        }

        private void OnBuildingProduction(Building theBuilding)
        {
            // Any produce event from the subscribed building marks the panel dirty, so the counts
            // and buttons refresh.
            InvalidateState();

        }



        public void StartButtonPress()
        {
            if (mBuilding == null) return;

            // If the building is already producing, a confirmation dialog is shown and its
            // callback restarts production; otherwise production starts at once.
            if (mBuilding.InProduction)
            {
                YesNoDialog.ShowTextId("StopProductionQuery",OnAfterDeactivateYesNoDialog);
            }
            else
            {
                StartProduction();
            }
        }


        private void OnAfterDeactivateYesNoDialog(Engine.UI.Forms.Form theForm)
        {
            YesNoDialog aDialog = theForm as YesNoDialog;
            // Only a YesNoDialog with a positive result acts; any other form, or a no answer,
            // changes nothing.
            if (aDialog != null && aDialog.Result)
            {
                // Stopping first returns the source and finished products to the actor before
                // StartProduction takes one fresh source unit; if starting then fails, the
                // building stays empty.
                StopProduction();
                StartProduction();
            }
        }

        /// <summary>
        /// Stops without confirmation.
        /// </summary>
        public void StopButtonPress()
        {
            StopProduction();
        }
        #endregion
    }
}

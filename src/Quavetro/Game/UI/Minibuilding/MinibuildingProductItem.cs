/*
 * Shows one product in a minibuilding menu: its icon, its name, and whether it can be crafted.
 * Setting Actor, Building or Product only marks the item dirty. The next Unity Update calls
 * UpdateState, which rebuilds the icon id, title text and color, the description hint and the
 * production marker once for all pending changes. A product counts as available when the actor
 * holds at least one of its source item, or when the building's source cell already holds that
 * source item. GetDescriptionText builds tooltip text from the item resolved by the icon
 * component.
 */
using System;
using Engine.Attributes;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Building = Quavetro.Game.Buildings.Building;
using UnityEngine;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Minibuilding
{
    public class MinibuildingProductItem : MinibuildingMenuItem
    {
        #region Version one item
        /// <summary>
        /// Only a different actor marks the state dirty, so assigning the same reference again
        /// costs no rebuild; Building and Product follow the same rule.
        /// </summary>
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

        public Building Building
        {
            get { return mBuilding; }
            set
            {
                if (mBuilding != value)
                {
                    mBuilding = value;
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
                }
            }
        }



        /// <summary>
        /// Reads whatever item the icon component resolved; after UpdateState that is the item for
        /// Product's ProductId.
        /// </summary>
        public Item Item
        {
            get { return mItemComponent.Item; }
        }



        //! Цвет заголовка пункта,когда кнопка активна
        public Color TitleActiveColor = new Color32(
            (byte)0x63, (byte)0xb1, (byte)0x50, (byte)0xff);
        //! Цвет заголовка пункта,когда кнопка НЕактивна
        public Color TitleInactiveColor = new Color32(
            (byte)0xdb, (byte)0x37, (byte)0x17, (byte)0xff);

        /// <summary>
        /// Called by Unity each frame; UpdateState returns at once unless a setter or
        /// InvalidateState raised the flag.
        /// </summary>
        public void Update()
        {
            UpdateState();
        }

        /// <summary>
        /// Returns empty text when no item is resolved; otherwise it appends header,
        /// characteristics, effect, armor set and durability in that order.
        /// </summary>
        public override string GetDescriptionText()
        {
            if (Item == null)
                return String.Empty;
            var theSB = new System.Text.StringBuilder();
            Item.FormatHeader(theSB);
            // With an actor set, the actor formats the characteristics for this item instead of
            // the item formatting its own.
            if (mActor != null)
                mActor.FormatCharacteristics(theSB, Item);
            else
                Item.FormatCharacteristics(theSB);
            Item.FormatEffect(theSB);
            Item.FormatArmorSet(theSB);
            Item.FormatDurability(theSB);
            return theSB.ToString();
        }


        public void InvalidateState()
        {
            mInvalidState = true;
        }
        public void UpdateState()
        {
            if (!mInvalidState)
                return;

            // The flag is cleared before the rebuild, so an invalidation raised during the rebuild
            // survives and triggers another rebuild on the next frame.
            mInvalidState = false;


            // Актор может произвести предмет/рецепт?
            bool aCanManufacture = mActor != null
                                   && mProduct != null
                                   && mActor.GetItemCount(mProduct.SourceId) > 0;


            // True when the building's source cell holds this product's source item, meaning this
            // product is the one the building is working on.
            bool aIsProduction = mProduct != null
                                 && mBuilding != null
                                 && mProduct.SourceId == mBuilding.SourceCell.ItemId;


            // Компонент иконки
            if (mItemComponent != null)
            {
                // The literal "NULL" is passed as the id when no product is set.
                mItemComponent.ItemId = mProduct != null ? mProduct.ProductId : "NULL";
            }

            //  Компонент заголовка
            if (mTitleLabel != null)
            {
                mTitleLabel.TextId = mProduct != null ? Item.GetItemNameId(mProduct.ProductId) : string.Empty;
                // Example: the actor holds 0 source items but the building is already producing
                // this product, so the title still takes the active color.
                mTitleLabel.TextMesh.color = (aCanManufacture || aIsProduction) ? TitleActiveColor : TitleInactiveColor;
            }
            //  Компонент описания
            if (mDescriptionLabel != null)
            {
                // The hint is cleared when the product is craftable or already in production;
                // otherwise it shows the NOT_ABLE_CRAFT text.
                mDescriptionLabel.TextId = (aCanManufacture || aIsProduction) ? string.Empty : "NOT_ABLE_CRAFT"; //!<< Не хватает ресурсов
            }

            //  Информация
            if (mMarkerObject != null && mMarkerObject.activeSelf != aIsProduction)
            {
                // SetActive is called only when the marker's state differs from aIsProduction, so
                // unchanged frames touch nothing.
                mMarkerObject.SetActive(aIsProduction);
            }
        }
        #endregion

        #region Version multi item
        //! Компонент фоновой маркер пукта
        [SerializeField,FieldName("Marker")]
        private GameObject mMarkerObject = null;

        //! Integer data of product 
        [NonSerialized, HideInInspector]
        public int ProductIndex = -1;

        //! Компонент иконки предмета
        [FormerlySerializedAs("mItem")]
        [FieldName("Item")]
        [SerializeField]
        private ItemView mItemComponent = null;

        //! Актор
        private Actor mActor = null;
        //! Строение
        private Building mBuilding = null;
        //! Продукт
        private BuildingProduct mProduct = null;
        //! Invalidate state flag
        private bool mInvalidState = true;

        /// <summary>
        /// Turns obj on exactly when the production marker is off, so the highlight and the marker
        /// are never shown together; mMarkerObject must be assigned.
        /// </summary>
        public void DecorateHighlight(GameObject obj)
        {
            obj.SetActive(!mMarkerObject.activeSelf);
        }
        #endregion


    }
}

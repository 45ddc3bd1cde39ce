using System;
using Engine.Attributes;
using Engine.UI;
using UnityEngine;

namespace Quavetro.Game.UI.Minibuilding
{
    /// <summary>
    /// Base for menu entries. Type selects which menu the entry opens. GetDescriptionText returns
    /// an empty string unless a subclass overrides it.
    /// </summary>
    public class MinibuildingMenuItem : MonoBehaviour
    {
        //@{ enum

        //! Элемент открытия меню выбранного пункта
        public enum Types {None,
                        Build,      //!< Открывает меню строительства
                        Repair,     //!< Открывает меню ремонта
                        Product,     //!< Открывает меню производства
        };
        //@}

        public Types Type;
        public int Index;

        //@{ Component

        //!  Компонент заголовка пункта
        [SerializeField, FieldName("Title")]
        protected TextLabel mTitleLabel = null;

        //!  Компонент описания пункта
        [SerializeField, FieldName("Description")]
        protected TextLabel mDescriptionLabel = null;


        //@}

        public virtual string GetDescriptionText() { return string.Empty; }

    }
}

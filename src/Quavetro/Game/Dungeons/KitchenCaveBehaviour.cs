using Quavetro.Game.Entities;

namespace Quavetro.Game.Dungeons
{
    /// <summary>Поведение пещеры</summary>
    public class KitchenCaveBehaviour : CaveBehaviour
    {
        /// <summary>Активный элемент, который отвечает за котёл, точка входа для крафта</summary>
        public Base.InteractiveElement boiler; 
        [Engine.Attributes.FieldName("Craft Place"), UnityEngine.SerializeField]
        private CraftPlace mCraftPlace;

        /// <summary>Обработчик Unity-события Awake</summary>
        private void Awake()
        {
            // Without an assigned boiler the craft form is never opened from it.
            if (boiler != null)
            {
                // The boiler's post-action opens the craft form, and the player must be turned
                // toward it first.
                boiler.PostAction = ShowCraftForm;
                boiler.PlayerTurnIsRequired = true;
            }
        }

        /// <summary>Отобразит место для крафта? возвращает - отобразил или нет</summary>
        public bool ShowCraftForm()
        {
            // Returns false when no craft place is set, so callers can tell nothing was shown.
            if (mCraftPlace == null) return false;
            mCraftPlace.ShowCraftForm();
            return true;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;
using Engine.Components;

namespace Engine.UI.Components
{
	//================================================================================
	// Панель внутри формы (страница героя и т.п.): Expose/Dispose вызывает
	// форма-владелец; GetSelectableObject - что выбрать (геймпад), когда форма
	// передаёт фокус панели.
	public class Panel : ResettableComponent
	{
		[SerializeField]
		[FieldName("First Selectable")]
		protected Selectable mFirstSelectable;

		//-------------------------------------------------
		public virtual Selectable GetSelectableObject()
		{
			if (mFirstSelectable != null && mFirstSelectable.isActiveAndEnabled && mFirstSelectable.interactable)
			{
				return mFirstSelectable;
			}

			foreach (Selectable aSelectable in GetComponentsInChildren<Selectable>())
			{
				if (aSelectable.interactable)
				{
					return aSelectable;
				}
			}
			return null;
		}
	}
	//================================================================================
}

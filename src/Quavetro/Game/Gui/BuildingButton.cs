/*
 * Shows a highlight object while the pointer is over the button. The highlight is hidden in Awake,
 * shown on pointer enter only when ActionEnable is set, and hidden again on pointer leave.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Engine.Attributes;
using UnityEngine.Serialization;

namespace Quavetro.Game.Gui
{
	public class BuildingButton : ActiveElement
	{
		
		[SerializeField]
		[FieldName("Hilight")]
		[FormerlySerializedAs("hotspot")]
		private Transform mHilightObject = null;

		protected override void Awake()
		{
			base.Awake();

			// Awake requires mHilightObject to be assigned, because unlike OnPointerLeave it does
			// not check for null.
			mHilightObject.gameObject.SetActive(false);
		}

		public override void OnPointerEnter ()
		{
			base.OnPointerEnter();
			if (ActionEnable)
			{
				mHilightObject.gameObject.SetActive(true);
			}
		}
		
		public override void OnPointerLeave ()
		{
			base.OnPointerLeave();
			if (mHilightObject != null)
			{
				mHilightObject.gameObject.SetActive(false);
			}
		}
	}
}

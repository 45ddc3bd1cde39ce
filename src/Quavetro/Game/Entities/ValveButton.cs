/*
 * Button whose post action fires onShow and then onHide.
 */
namespace Quavetro.Game.Entities
{
	using Quavetro.Game.Base;
	using UnityEngine;

	public class ValveButton: ActiveElement
    {
        #region Fields

        public SimpleAction onShow;
        public SimpleAction onHide;
        #endregion
        protected override void Awake()
		{
			base.Awake();
			// Assigned after base.Awake, so it replaces any post action set there. ActionValve
			// always returns true.
			PostAction = ActionValve;
		}

		private bool ActionValve()
		{
			if( onShow != null )
				onShow();
			if( onHide != null )
				onHide();
			return true;
		}
	}
}

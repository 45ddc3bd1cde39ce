/*
 * Element that passes its secondary sprite's renderer to Init. The pointer overrides only forward
 * to the base class.
 */
namespace Quavetro.Game.Base
{
	using UnityEngine;

	public class SubActiveElement: ActiveElement
	{
        #region Fields

        public SpriteRenderer subRend ;
 		#endregion
		#region Unity methods

		protected override void Awake ()
		{
			// Init runs before base.Awake, and only when subRend is assigned.
			if( subRend != null )
				Init( subRend.GetComponent<Renderer>() );
			base.Awake ();
		}

		public override void OnPointerEnter()
		{
			base.OnPointerEnter();
		}

		public override void OnPointerLeave()
		{
			base.OnPointerLeave();
		}

		#endregion		
	}
}

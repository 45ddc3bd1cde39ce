using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine.Attributes;
using Engine.Components;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.FlyingTexts
{
    // Flying text component
    public class FlyingTextEmitter : ResettableComponent
    {
		// A flying text etalon that will be multiplied

		[FieldName( "Flying Text Etalon" )]
		[SerializeField]
		protected FlyingText mFlyingText = null; // Etalon

		// Pool
		protected Stack< FlyingText > mPool = new Stack< FlyingText >( );

		protected override void OnExpose( )
		{
			base.OnExpose( );
		}

		protected override void OnDispose()
		{
			base.OnDispose( );

			// Free up pool
			mPool.Clear( );
		}

		/// <summary>
		/// Выделить
		/// </summary>
		public FlyingText Allocate( )
		{
			FlyingText result = null;

			// Retrieve from pool
			if(mPool.Count > 0)
			{
				result = mPool.Pop( );
				result.Expose( );
			}
			else
			{
				if(mFlyingText != null)
				{
					result = Instantiate( mFlyingText, transform );
				}
			}

			// Activate
			if(result != null)
			{
				result.gameObject.SetActive( true );
			}

			return result;
		}

		/// <summary>
		/// Free flying text
		/// </summary>
		/// <param name="theFlyingText">The flying text</param>
		public void Free( FlyingText theFlyingText )
		{
			if(theFlyingText == null ||
			   theFlyingText.transform.parent != transform)
			{
				return;
			}

			theFlyingText.Dispose( );

			// Deactivate and push into pool
			theFlyingText.gameObject.SetActive( false );
			mPool.Push( theFlyingText );
		}

        /// <summary>
        /// Fly text
        /// </summary>
        /// <param name="theBeginPosition">Begin position</param>
        /// <param name="theText">Text</param>
        /// <param name="theColor">The color</param>
        /// <returns>The flying text</returns>
		public FlyingText FlyText(Vector3 theBeginPosition, string theText, Color theColor)
		{
            // Allocate
			var result = Allocate();
			if(result == null)
			{
                return null;
			}

            // Add listener for complete event
			result.CompleteEvent += OnFlyingTextComplete;

			result.TextColor = theColor;
			result.SetText(theText);

            // Fly
            result.Fly(theBeginPosition);

			return result;
		}

        /// <summary>
        /// Fly hit
        /// </summary>
        /// <param name="theBeginPosition">The begin position</param>
        /// <param name="theHit">The hit</param>
		public FlyingText FlyHit(Vector3 theBeginPosition, IHit theHit)
		{
			return FlyText(theBeginPosition, theHit.Damage.ToString(), theHit.IsCritical ? Color.yellow : Color.white);
		}

        #region Events

        // Effect complete event - just free up this effect
		private void OnFlyingTextComplete( FlyingText theFlyingText )
		{
			Free( theFlyingText );
		}

		#endregion

		#region Object creation

        /// <summary>
        /// Создать объект
        /// </summary>
        /// <param name="thePrefabPath">Путь к prefab</param>
        /// <returns>Эмиттер объекта</returns>
        static public FlyingTextEmitter CreateObject( string thePrefabPath )
		{
			GameObject emitter_prefab = Resources.Load< GameObject >( thePrefabPath );
			if(emitter_prefab == null)
			{
				return null;
			}

			GameObject emitter_object = Instantiate( emitter_prefab );
			if(emitter_object == null)
			{
				return null;
			}

			emitter_object.name = emitter_prefab.name;
			DontDestroyOnLoad( emitter_object );

			return emitter_object.GetComponent< FlyingTextEmitter >( );
		}

		#endregion
	} // FlyingTextEmitter
} // namespace Quavetro.Game.FlyingTexts

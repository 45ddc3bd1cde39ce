/*
 * Mover for the soul that steps it 2 units left or right, or moves it to a given x, through the
 * inherited MoveTo. SetPositionEx can instead teleport it.
 */
using UnityEngine;

namespace Quavetro.Game.Players
{
    public class SoulMover : PlayerMover
    {        
        public bool MoveLeft()
        {
            return MoveTo(transform.position.x - 2, true);
        }

        public bool MoveRight()
        {
            return MoveTo(transform.position.x + 2, true);
        }        

        /// <summary>
        /// With theForceUpdate the full position is assigned at once; otherwise only the x target
        /// is used and y is ignored.
        /// </summary>
        public void SetPositionEx(Vector2 thePostion, bool theForceUpdate)
        {            
            if (theForceUpdate)
            {                
                transform.position = thePostion;
            }
            else
            {                
                MoveTo(thePostion.x, true);
            }
        }
    }
}

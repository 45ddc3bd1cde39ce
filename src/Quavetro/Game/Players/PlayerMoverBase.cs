/*
 * Moves an object horizontally toward targetPosition each frame and snaps its y to the target. It
 * mirrors the object by the sign of localScale.x. isLeftDirectionStart says which way the art
 * faces at scale +1, and both Flip and IsFactingLeft read it, so the two stay consistent.
 */
using System;
using UnityEngine;

namespace Quavetro.Game.Players
{
    public partial class PlayerMoverBase : MonoBehaviour
    {
        /// <summary>
        /// True when the sprite art faces left at a positive x scale; this inverts the sign used by
        /// Flip and IsFactingLeft.
        /// </summary>
        public bool isLeftDirectionStart;
        protected bool isFactingLeft;
        /// <summary>
        /// Hundredths of a world unit per second, so the default 200 moves 2 units per second.
        /// </summary>
        protected int speed;

        public PlayerMoverBase()
        {
            speed = 200;
            targetPosition = new Vector2(0.0f, 0.0f);
        }

        /// <summary>
        /// Reads the facing back from the scale sign. For example, with isLeftDirectionStart false,
        /// Flip(true) writes -1 and this returns true.
        /// </summary>
        public bool IsFactingLeft
        {
            get
            {
                if (isLeftDirectionStart)
                    return transform.localScale.x > 0.0f;
                else
                    return transform.localScale.x < 0.0f;
            }
        }        

        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public Vector2 TargetPosition
        {
            get { return targetPosition; }
        }

        public virtual void Initialize()
        {
            Flip(isLeftDirectionStart);
        }

        protected virtual void Awake()
        {            
            Flip(isLeftDirectionStart);
        }

        public void Flip(bool isLeft)
        {
            // direction is the x scale that means "left": 1 for left-facing art and -1 otherwise;
            // facing right uses its negation.
            int direction = -1;
            if (isLeftDirectionStart)
                direction = 1;

            if (isLeft)
            {
                PrintLog("flip left");
                transform.localScale = new Vector3(direction, 1, 1);
            }
            else
            {
                PrintLog("flip right");
                transform.localScale = new Vector3(-1 * direction, 1, 1);
            }            
        }
        
        /// <summary>
        /// Only the target changes unless force_update is set, which teleports the object there
        /// with z reset to 0.
        /// </summary>
        public void SetPosition(Vector2 pos, bool force_update = false)
        {
            targetPosition = pos;
            if (force_update)
            {
                this.transform.position = new Vector3(pos.x, pos.y, 0);
            }
        }

        void Update()
        {            
            float diff_x = targetPosition.x - transform.position.x;
            // The step is deltaTime*speed toward the target, in hundredths. With speed 200 and
            // deltaTime 0.02 that is 4, that is 0.04 units this frame.
            float speed_x = (diff_x < 0f ? (-Time.deltaTime * speed) : (Time.deltaTime * speed));
            // Near the target the step is replaced by the remaining difference, so the object does
            // not overshoot.
            if (Math.Abs(diff_x) * 100 < Math.Abs(speed_x))
            {
                speed_x = diff_x;
            }

            transform.position += new Vector3(speed_x / 100, 0, 0);
            Vector3 temp_pos = transform.position;
            // Only x is animated; y is set straight to the target each frame.
            temp_pos.y = targetPosition.y;
            transform.position = temp_pos;
        }

        public void PrintLog(string log)
        {
        }

        public void PrintLogNull(string log)
        {
        }
    }
}

/*
 * Keeps a separate pet object hovering beside the owner this component sits on. Update does
 * nothing until isLoad is set. It then re-rolls a random offset every 0.8 seconds and eases the
 * pet toward the owner's position plus that offset. It also mirrors the pet's scale to match the
 * facing that mover reports. UpdatePet and OnDestroy destroy the current pet object.
 */
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using Engine;
using UnityEngine;

namespace Quavetro.Game.Entities
{
    public class PlayerPet : MonoBehaviour
    {
        private GameObject mPet;
        private bool isLoad;
        /// <summary>
        /// Seconds since the offset was last re-rolled; reset to 0 once it passes 0.8.
        /// </summary>
        private float mDelta;
        /// <summary>
        /// Caches the scale last written to the pet, so localScale is only assigned when the facing
        /// changes.
        /// </summary>
        private bool mIsFactingLeft;
        private PlayerMover mover;
        private Vector2 mTarget;
        private readonly GameBalance mGameBalance;

        public PlayerPet()
        {
            mTarget = Vector2.zero;
            mIsFactingLeft = true;
            DContainer.TryResolve(out mGameBalance);
        }

        /// <summary>
        /// Any existing pet is destroyed and mover and isLoad are cleared first, so Update stops
        /// touching it; the id "NULL", or a missing GameBalance, takes the removal branch.
        /// </summary>
        public void UpdatePet(string theId)
        {
            if (mPet != null)
            {
                Destroy(mPet);
                mover = null;
                isLoad = false;

            }

            if (theId != "NULL" && mGameBalance != null)
            {
            }
            else
            {
                Debug.Log("Pet removed");
            }
        }

        public void OnDestroy()
        {
            if (mPet != null)
            {
                Destroy(mPet);
            }
        }

        private void Run()
        {
        }

        private void Update()
        {
            if (isLoad)
            {
                mDelta += Time.deltaTime;
                if (mDelta > 0.8f)
                {
                    // The offset is sampled from 0.7 to 1.2 units horizontally and 2.7 to 3 units
                    // above the owner, and held until the next re-roll.
                    mTarget.y = Random.Range(2.7f, 3f);
                    mTarget.x = Random.Range(0.7f, 1.2f);
                    mDelta = 0;
                }
                if (mover != null)
                {
                    // When the owner is not facing left, the pet sits on the negative-x side at
                    // scale 1; otherwise it sits on the positive-x side mirrored to -1.
                    if (!mover.IsFactingLeft)
                    {
                        if (!mIsFactingLeft)
                        {
                            mIsFactingLeft = true;
                            mPet.transform.localScale = new Vector3(1, 1, 1);
                        }

                        // A Lerp factor of deltaTime*3 closes that fraction of the remaining gap
                        // each frame (about 5% at 60 fps), so the pet trails the owner rather than
                        // snapping; z is offset by 0.1.
                        mPet.transform.position = Vector3.Lerp(mPet.transform.position, transform.position + new Vector3(-mTarget.x, mTarget.y, 0.1f), Time.deltaTime * 3);
                    }
                    else
                    {
                        if (mIsFactingLeft)
                        {
                            mIsFactingLeft = false;
                            mPet.transform.localScale = new Vector3(-1, 1, 1);
                        }
                        mPet.transform.position = Vector3.Lerp(mPet.transform.position, transform.position + new Vector3(mTarget.x, mTarget.y, 0.1f), Time.deltaTime * 3);
                    }
                }
            }
        }
    }
}

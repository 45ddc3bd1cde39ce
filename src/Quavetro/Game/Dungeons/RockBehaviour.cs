/*
 * Binds a scene object to one Rock data block, mirrors its hit points and type, and swaps the
 * sprite to match. Initialize links the two both ways. OnGetHit and InvalidateState mark the look
 * as stale, and Update redraws it once per mark. OnDeath plays a fall sound and hides the object,
 * then destroys it a second later. OnDestroy drops the data block's link back.
 */
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Effects;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Engine;
using Engine.Attributes;
using Engine.Geom2d;
using Quavetro.Entities;
using Quavetro.Game.Audio;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public class RockBehaviour : HpOwnerTrigger
    {
        [SerializeField]
        [FieldName("Hit Effect")]
        protected EffectSource mHitEffect;
        private Rock mRock;
        private SpriteRenderer mSpriteRenderer;
        [SerializeField]
        private Sprite[] mLeftSprites;
        [SerializeField]
        private Sprite[] mRightSprites;
        [SerializeField]
        private Sprite[] mOreSprites;
        private bool mInvalidState;
        private readonly SoundManager mSoundManager;

        public RockBehaviour()
        {
            // If resolution fails, the field stays null and OnDeath plays no sound.
            DContainer.TryResolve(out mSoundManager);
        }

        public int Hp
        {
            // Without a bound rock the stats read as full health (1 of 1, ratio 1), so an edge
            // sprite would use its undamaged frame.
            get { return mRock != null ? mRock.Hp : 1; }
            set
            {
                if (mRock != null) mRock.Hp = value;
            }
        }

        public int HpMax
        {
            get { return mRock != null ? mRock.HpMax : 1; }
        }

        public RockType RockType
        {
            get { return mRock != null ? mRock.Type : RockType.Empty; }
        }

        public OreType OreType
        {
            get { return mRock != null ? mRock.OreType : OreType.None; }
        }

        public float HpRatio
        {
            get { return mRock != null ? mRock.HpRatio : 1f; }
        }

        public Rock Rock
        {
            get { return mRock; }
        }

        protected override void Awake()
        {
            base.Awake();

            mSpriteRenderer = GetComponent<SpriteRenderer>();
            // An HpOwner is fetched or added here, so Initialize always has one to hand the rock
            // to.
            mHpOwner = GetComponent<HpOwner>();
            if (mHpOwner == null) mHpOwner = gameObject.AddComponent<HpOwner>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The rock stops pointing at this behaviour once it is destroyed.
            if (mRock != null) mRock.Behaviour = null;
            mRock = null;
        }

        protected override void Update()
        {
            base.Update();

            UpdateState();
        }

        public void Initialize(Rock theRock)
        {
            // A null rock keeps the rock bound before. The HpOwner is still re-initialised, and
            // the sprite is redrawn now rather than on the next frame.
            if (theRock != null)
            {
                mRock = theRock;
                mRock.Behaviour = this;
            }

            mHpOwner.Initilize(mRock);
            mInvalidState = true;
            UpdateState();
        }

        public bool HitTheRock()
        {
            // With no game session this returns false. Otherwise the player's controller decides
            // the interaction and its result is returned.
            if (mGameSession == null) return false;
            var player = mGameSession.Actors.Player;
            return player.Behaviour.Controller.Interact(gameObject);
        }

        public void OnDeath(Actor theDestroyer)
        {
            Transform transform = theDestroyer != null ? theDestroyer.Transform : null;
            if (mSoundManager != null) mSoundManager.Play("wall_fall", false, 1f, transform, false);

            // The object is hidden at once and destroyed one second later.
            gameObject.SetActive(false);
            Destroy(gameObject, 1f);
        }

        public void OnGetHit(IHit theHit)
        {
            mInvalidState = true;

            if (mHitEffect != null && theHit.Entity != null)
            {
                // The angle is drawn from 135..225 when the hitting entity is right of the rock,
                // otherwise from -45..45.
                mHitEffect.Play((theHit.Entity.Position.x > transform.position.x)
                                    ? UnityEngine.Random.Range(135f, 225f)
                                    : UnityEngine.Random.Range(-45f, 45f));
            }
        }

        public void UpdateState()
        {
            // Update calls this every frame, but the sprite is recomputed only once per
            // invalidation.
            if (!mInvalidState) return;
            mInvalidState = false;
            OnUpdateState();
        }

        public void OnUpdateState()
        {
            if (mSpriteRenderer == null) return;

            var newSprite = GetSprite();
            if (newSprite == null) return;

            mSpriteRenderer.sprite = newSprite;
        }

        public Sprite[] GetSprites(RockType theRockType)
        {
            switch (theRockType)
            {
                case RockType.LeftEdge: return mLeftSprites;
                case RockType.RightEdge: return mRightSprites;
                case RockType.Wall: return mOreSprites;
            }
            // Types without a sprite set, such as Empty, give null, and the current sprite stays.
            return null;
        }

        public Sprite GetSprite()
        {
            var sprites = GetSprites(RockType);
            if (sprites == null || sprites.Length == 0) return null;

            switch (RockType)
            {
                case RockType.LeftEdge:
                case RockType.RightEdge:
                    // Edge frames advance with damage. With 4 sprites and HpRatio 0.5, 3.9999 *
                    // 0.5 = 1.99995 gives index 1. HpRatio 0 gives 3, not 4, because of the 0.0001
                    // offset. The clamp covers ratios outside 0..1.
                    int index = (int)((sprites.Length - 0.0001f) * (1f - HpRatio));
                    index = Math.Max(0, Math.Min(index, sprites.Length - 1));
                    return sprites[index];

                case RockType.Wall:
                    // Wall sprites are picked by the numeric ore type, clamped to the array.
                    int idx = (int)OreType;
                    idx = Math.Max(0, Math.Min(idx, sprites.Length - 1));
                    return sprites[idx];
            }

            return null;
        }

        public void InvalidateState()
        {
            mInvalidState = true;
        }
    }
}

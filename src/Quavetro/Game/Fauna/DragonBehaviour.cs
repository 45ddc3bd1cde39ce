/*
 * Drives a one-shot dragon strike as a Unity component. CallDragon places the dragon beside the
 * player, outside the camera view, or SetData restores a path from a pipe-separated string. Update
 * then steps through FlyInto, BeginAttack, Attack, EndAttack and FlyAway, and each step starts
 * either a quadratic Bezier flight (StartMoveTo/UpdateMover) or a one-shot Spine animation. A
 * step's end reaches StopAction, which resets mState to Undefined so the next Update starts the
 * following step. Spine "fire" events spawn flames and a sound, and "hit" events damage mobs,
 * bots, enemy players and a castle inside an x-range around the target.
 */
using System.Globalization;
using Quavetro.Game.Entities;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public partial class DragonBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Undefined marks both the start and the gap between finished steps. The step order comes
		/// from GenerateNextState, not from these numbers.
		/// </summary>
		public enum State
		{
			Undefined	= 0,
			FlyInto		= 1,
			BeginAttack	= 2,
			Attack		= 3,
			EndAttack	= 4,
			FlyAway		= 5,
		}

		public const string AttackAnimationName = "attack_2";
		public const string BeginAttackAnimationName = "fly_attack";
		public const string EndAttackAnimationName = "attack_fly";
		public const string FlyAnimationName = "fly";

		/// <summary>
		/// Horizontal distance from the current position to the Bezier control point. Its sign
		/// follows the flight direction: positive when flying right, negative when flying left.
		/// </summary>
		private float mAnchorOffset;
		private bool mMoverRun	= false;
		/// <summary>
		/// Bezier parameter, 0 at the start and 1 at the end. mMoverRatioSpeed is its gain per
		/// second, which is world speed divided by straight-line distance.
		/// </summary>
		private float mMoverRatio;
		private float mMoverRatioSpeed;
		/// <summary>
		/// True while the sequence runs. Update only picks a new step when this is set and no step
		/// is active.
		/// </summary>
		private bool mActionRun	= false;
		private State mState	= State.Undefined;			
		/// <summary>
		/// Last finished step; GenerateNextState reads it to choose the next one.
		/// </summary>
		private State mPrevState= State.Undefined;

		private SkeletonAnimation mAnimation;
		/// <summary>
		/// Track of the last started animation. OnStopMove clears its Loop flag so the fly loop
		/// ends at its next completion.
		/// </summary>
		private TrackEntry mAnimationTrack;
        private Dragon mData;
        private Engine.Audio.AudioPlayer mAudioPlayer;
        private SceneCamera mSceneCamera;
        private Bone mFireBone;
		private Actors.Actor mOwner;

		/// <summary>
		/// These getters read the balance data loaded in Awake and fall back to fixed defaults when
		/// it is null.
		/// </summary>
		public float Speed
		{
			get { return (mData != null)? mData.Speed: 3.0f; }
		}

		public float AttackHeight
		{
			get { return (mData != null)? mData.AttackHeight: 3.0f; }
		}

		public float AttackRange
		{
			get { return (mData != null)? mData.AttackRange: 3.0f; }
		}

		public float AttackOffset
		{
			get { return (mData != null)? mData.AttackOffset: 1.0f; }
		}

		public int AttackPower
		{
			get { return (mData != null)? mData.AttackPower: 10000; }
		}

		/// <summary>
		/// When false, "hit" events deal no damage, but the "fire" flame and sound still play.
		/// </summary>
		private bool isAttackEnabled = true;

		public bool IsAttackEnabled
		{
			get { return isAttackEnabled; }
			set { isAttackEnabled = value; }
		}

		public Bone FireBone
		{
			get { return mFireBone; }
		}

		public Actors.Actor Owner
		{
			get { return mOwner; }
			set { mOwner = value; }
		}

		private void Awake()
		{
			mData			= Kernel.GameBalance.FaunaOther.Dragon;
			mSceneCamera	= Engine.DContainer.Resolve<SceneCamera>();
		}

		private void Start()
		{
			mAnimation	= GetComponent<SkeletonAnimation>();
			if (mAnimation != null)
			{
				mAnimation.state.Complete+= OnAnimationComplete;
				mAnimation.state.Event	+= OnAnimationEvent;

				// Flames spawn at this bone. If no bone has this name, FireBone stays null and
				// "fire" only plays the sound.
				mFireBone	= mAnimation.skeleton.bones.Find((Bone bone) => bone.Data.Name == "bone29");
			}
		}

		private void Update()
		{
			// The mover runs before the state check, so an arrival this frame, which calls
			// StopAction, starts the next step in the same Update.
			UpdateMover(Time.deltaTime);
			if (mActionRun && (mState == State.Undefined))
			{
				GenerateNextState();
				DoAction();
			}
		}

		/// <summary>
		/// Does nothing unless the player, its behaviour, its mover and the scene camera all exist.
		/// </summary>
		public void CallDragon()
		{
			Players.Player player	= Kernel.GameSession.Actors.Player;
			if ((player == null) || (player.Behaviour == null) || (player.Behaviour.Mover == null) || (mSceneCamera == null))
			{
				return;
			}

			Vector2 playerPosition	= Kernel.GameSession.Actors.Player.Behaviour.Position;
			Camera camera			= mSceneCamera.GetComponent<Camera>();
			// Subtracting the world points of two opposite screen corners gives the visible world
			// size, and halving gives the half-width and half-height. For example, a 20 by 10 view
			// gives (10, 5).
			Vector3 cameraHeightPos	= camera.ScreenToWorldPoint(new Vector2(camera.pixelWidth, camera.pixelHeight));
			cameraHeightPos-= camera.ScreenToWorldPoint(Vector2.zero);
			cameraHeightPos.x	= Mathf.Abs(cameraHeightPos.x) * 0.5f;
			cameraHeightPos.y	= Mathf.Abs(cameraHeightPos.y) * 0.5f;

			// Facing right, the dragon enters 3 half-widths left of the player and leaves 3
			// half-widths right, at height half-height + 1. With (10, 5), begin is player.x - 30
			// and end is player.x + 30, both at y 6, and mAnchorOffset is 15.
			if (!player.Behaviour.Mover.IsFactingLeft)
			{
				mBeginPosition		= new Vector2(	playerPosition.x - cameraHeightPos.x * 3,
													cameraHeightPos.y + 1);
				mEndPosition		= new Vector2(	playerPosition.x + cameraHeightPos.x * 3,
													cameraHeightPos.y + 1);
				mTargetPosition		= new Vector2(	playerPosition.x,
													playerPosition.y + AttackHeight);
				transform.position	= mBeginPosition;
				mAnchorOffset		= cameraHeightPos.x + (cameraHeightPos.x * 0.5f);
			}
			else
			{
				// Facing left mirrors the path and negates the anchor offset.
				mBeginPosition		= new Vector2(	playerPosition.x + cameraHeightPos.x * 3,
													cameraHeightPos.y + 1);
				mEndPosition		= new Vector2(	playerPosition.x - cameraHeightPos.x * 3,
													cameraHeightPos.y + 1);
				mTargetPosition		= new Vector2(	playerPosition.x,
													playerPosition.y + AttackHeight);
				transform.position	= mBeginPosition;
				mAnchorOffset		= -(cameraHeightPos.x + (cameraHeightPos.x * 0.5f));
}

			// Flips the skeleton by travel direction: x = 1 when the begin point is right of the
			// end point, otherwise -1.
			transform.localScale= (mBeginPosition.x > mEndPosition.x)? new Vector3(1, 1, 1): new Vector3(-1, 1, 1);
			mActionRun	= true;

			// Looping fly sound. Its stop handler clears mAudioPlayer, so StopAction won't stop a
			// player that has already ended.
			mAudioPlayer= Kernel.SoundManager.Play("dragon_fly", true, 1.0f, transform, true);
			if (mAudioPlayer != null)
			{
				mAudioPlayer.StopEvent+= OnAudioStopEvent;
			}
		}

		private void OnAudioStopEvent(Engine.Audio.AudioPlayer thePlayer)
		{
			// Unsubscribing first makes the handler run once per player. The field is cleared only
			// if it still refers to this player.
			thePlayer.StopEvent-= OnAudioStopEvent;
			if (mAudioPlayer == thePlayer)
			{
				mAudioPlayer = null;
			}
		}

		/// <summary>
		/// Uses a path string from GetData instead of the player and camera. Unlike the other
		/// overload, it plays no fly sound.
		/// </summary>
		public void CallDragon(string data)
		{
			SetData(data);
			transform.localScale= (mBeginPosition.x > mEndPosition.x)? new Vector3(1, 1, 1): new Vector3(-1, 1, 1);
			mActionRun	= true;
			Debug.Log(string.Format("Dragon start [{0}, {1}] [{2}, {3}] [{4}, {5}] {6}",
									mBeginPosition.x, mBeginPosition.y,
									mEndPosition.x, mEndPosition.y,
									mTargetPosition.x, mTargetPosition.y,
									mAnchorOffset
									)
				);
		}

		public string GetData()
		{
			// Writes seven invariant-culture floats joined by "|": begin x and y, end x and y,
			// target x and y, then the anchor offset. SetData reads them in this order.
			string data	= mBeginPosition.x.ToString(CultureInfo.InvariantCulture)
						+ "|" + mBeginPosition.y.ToString(CultureInfo.InvariantCulture)
						+ "|" + mEndPosition.x.ToString(CultureInfo.InvariantCulture)
						+ "|" + mEndPosition.y.ToString(CultureInfo.InvariantCulture)
						+ "|" + mTargetPosition.x.ToString(CultureInfo.InvariantCulture)
						+ "|" + mTargetPosition.y.ToString(CultureInfo.InvariantCulture)
						+ "|" + mAnchorOffset.ToString(CultureInfo.InvariantCulture)
						;
			return data;
		}

		public void SetData(string s)
		{
			// Needs at least seven fields in GetData's order. Fewer fields throw
			// IndexOutOfRangeException, and a non-numeric field throws FormatException from
			// float.Parse.
			string[] values	= s.Split('|');
			int index=0;
			float x			= float.Parse(values[index++], CultureInfo.InvariantCulture);
			float y			= float.Parse(values[index++], CultureInfo.InvariantCulture);
			mBeginPosition	= new Vector2(x, y);
			x				= float.Parse(values[index++], CultureInfo.InvariantCulture);
			y				= float.Parse(values[index++], CultureInfo.InvariantCulture);
			mEndPosition	= new Vector2(x, y);
			x				= float.Parse(values[index++], CultureInfo.InvariantCulture);
			y				= float.Parse(values[index++], CultureInfo.InvariantCulture);
			mTargetPosition	= new Vector2(x, y);
			mAnchorOffset	= float.Parse(values[index++], CultureInfo.InvariantCulture);

			transform.position= mBeginPosition;
		}

		private void GenerateNextState()
		{
			// After FlyAway it ends the run, hides the object and destroys it 0.1 s later. mState
			// stays Undefined, so the following DoAction does nothing.
			switch (mPrevState)
			{
			case State.Undefined	: mState = State.FlyInto; break;
			case State.FlyInto		: mState = State.BeginAttack; break;
			case State.BeginAttack	: mState = State.Attack; break;
			case State.Attack		: mState = State.EndAttack; break;
			case State.EndAttack	: mState = State.FlyAway; break;
			case State.FlyAway		: mActionRun = false; gameObject.SetActive(false);
									  Destroy(gameObject, 0.1f); break;
			}
		}

		private void DoAction()
		{
			switch (mState)
			{
			case State.FlyInto		: FlyInto(); break;
			case State.BeginAttack	: BeginAttack(); break;
			case State.Attack		: Attack(); break;
			case State.EndAttack	: EndAttack(); break;
			case State.FlyAway		: FlyAway(); break;
			}
		}

		private bool StartMoveTo(Vector2 theTarget, Vector2 theAnchor, float theSpeed)
		{
			// Won't start while a move is running, and the caller then also skips its animation.
			if (mMoverRun)
			{
				return false;
			}

			mMoverRun		= true;
			mMoverBegin		= transform.position;
			mMoverAnchor	= theAnchor;
			mMoverEnd		= theTarget;
			// With speed 3 and a distance of 30, the ratio grows by 0.1 per second, so the flight
			// takes 10 seconds along a longer arc.
			mMoverRatioSpeed= theSpeed / Vector2.Distance(mMoverBegin, mMoverEnd);
			mMoverRatio		= 0.0f;

			return true;
		}

		private void UpdateMover(float theDelta)
		{
			if (!mMoverRun)
			{
				return;
			}

			mMoverRatio+= mMoverRatioSpeed * theDelta;
			// mMoverRun is cleared before OnStopMove, so arrival snaps exactly to the end point
			// and fires only once.
			if (mMoverRatio >= 1.0f)
			{
				mMoverRun		= false;
				mMoverRatio		= 1.0f;
				transform.position = mMoverEnd; 
				OnStopMove();
				return;
			}

			float B			= 1.0f - mMoverRatio;
			float ratioSq	= mMoverRatio * mMoverRatio;
			float BSq		= B * B;

			// Quadratic Bezier (1-t)^2*begin + 2t(1-t)*anchor + t^2*end. At t = 0.5 this gives
			// 0.25 begin + 0.5 anchor + 0.25 end.
			transform.position	= (mMoverBegin * BSq) + (mMoverAnchor * (mMoverRatio * B * 2)) + (mMoverEnd * ratioSq);
		}

		private void OnStopMove()
		{
			// Flights don't end on arrival. The looping fly track stops looping, and its next
			// completion reaches StopAction through OnAnimationComplete. Without a track, the step
			// ends at once.
			switch (mState)
			{
			case State.FlyInto:
			case State.FlyAway: {
				if (mAnimationTrack != null)
				{
					mAnimationTrack.Loop = false;
				}
				else
				{
					StopAction();
				}
				break;
			}

			default: StopAction(); break;
			}
		}

		private void OnAnimationComplete(TrackEntry theTrackEntry)
		{
			// Looping tracks complete again and again. Only a non-looping track ends the step: the
			// attack animations, or a fly track after OnStopMove.
			if (!theTrackEntry.Loop)
			{
				StopAction();
			}
		}

		private void OnAnimationEvent(TrackEntry theTrackEntry, Spine.Event theEvent)
		{
			TrackEntry trackEntry	= theTrackEntry;
			if ((trackEntry == null) || (trackEntry.Animation == null) ||
				(!mAnimation.enabled)
				)
			{
				return;
			}

			string eventName	= theEvent.Data.name;
			if (eventName == "fire")
			{
				if (FireBone != null)
				{
					// The flame is parented to the dragon at the bone's skeleton coordinates, so
					// it moves with the dragon.
					GameObject obj = Utility.CreateInstance("FireDragon", null);
					obj.transform.parent		= transform;
					obj.transform.localPosition	= new Vector3(FireBone.worldX, FireBone.worldY, 0.1f);
				}

				Kernel.SoundManager.Play("dragon", false, 1.0f, transform, false);
			}

			if (eventName == "hit" && isAttackEnabled)
			{
				// One pooled hit is shared by all four target groups and returned to the pool
				// afterwards.
				Hit hit	= HitPool.AllocateHit(AttackPower, EntityType.Creature, null);
				float offset	= 0.0f;
				// The damage window shifts against the scale sign. For example, with target x 50,
				// range 3, offset 1 and scale x 1, the window is [46, 52].
				if (transform.localScale.x > 0)
				{
					offset		= -AttackOffset;
				}
				else
					offset		= AttackOffset;
				
				float min		= mTargetPosition.x - AttackRange + offset;
				float max		= mTargetPosition.x + AttackRange + offset;

				AttackMobs(min, max, hit);
				AttackBots(min, max, hit);
				AttackPlayers(min, max, hit);
				AttackBuildings(min, max, hit);

				HitPool.FreeHit(hit);
			}
		}

		private void StopAction()
		{
			// Records the finished step for GenerateNextState. The fly sound stops only after
			// FlyAway.
			mPrevState				= mState;
			mState					= State.Undefined;

			if ((mPrevState == State.FlyAway) &&
				(mAudioPlayer != null))
			{
				mAudioPlayer.Stop();
				mAudioPlayer		= null;
			}
		}

		private void FlyInto()
		{
			Vector2 target	= mTargetPosition;
			// The control point sits at the target's height, so the curve arrives moving
			// horizontally.
			Vector2 anchor	= new Vector2(transform.position.x + mAnchorOffset, target.y);

			if (StartMoveTo(target, anchor, Speed) && (mAnimation != null))
			{
				mAnimationTrack= mAnimation.state.SetAnimation(0, FlyAnimationName, true);
			}
		}

		private void FlyAway()
		{
			Vector2 target	= mEndPosition;
			// The control point sits at the current height, so the dragon leaves horizontally.
			Vector2 anchor	= new Vector2(target.x - mAnchorOffset, transform.position.y);

			if (StartMoveTo(target, anchor, Speed) && (mAnimation != null))
			{
				mAnimationTrack= mAnimation.state.SetAnimation(0, FlyAnimationName, true);
			}
		}

		private void BeginAttack()
		{
			// Without a skeleton, the attack steps end at once so the sequence still advances.
			if (mAnimation == null)
			{
				StopAction();
				return;
			}

			mAnimationTrack= mAnimation.state.SetAnimation(0, BeginAttackAnimationName, false);
		}

		private void Attack()
		{
			if (mAnimation == null)
			{
				StopAction();
				return;
			}

			mAnimationTrack= mAnimation.state.SetAnimation(0, AttackAnimationName, false);
		}

		private void EndAttack()
		{
			if (mAnimation == null)
			{
				StopAction();
				return;
			}

			mAnimationTrack= mAnimation.state.SetAnimation(0, EndAttackAnimationName, false);
		}

		private void AttackMobs(float theMin, float theMax, IHit theHit)
		{
			// Hits creatures in spawned troops at the local player's location whose x lies in
			// [min, max], inclusive. A creature at 0 hp or less after the hit credits Owner.
			Fauna.Group group	= Kernel.GameSession.Fauna.GetGroup(Kernel.GameSession.Actors.Player.Location);
			if (group == null)
			{
				return;
			}

			foreach (Troop troop in group)
			{
				if (!troop.Borned)
				{
					continue;
				}

				foreach (Creature creature in troop)
				{
					CreatureBehaviour behaviour	= creature.Behaviour;
					if ((behaviour == null) || (behaviour.Position.x < theMin) || (behaviour.Position.x > theMax))
					{
						continue;
					}

					if ((behaviour.HpOwner != null) && behaviour.HpOwner.ValidTarget)
					{
						behaviour.HpOwner.GetHit(theHit);
						if (behaviour.Hp <= 0)
						{
							Kernel.GameSession.Statistics.AddAchievment(Owner, AchievmentType.ID_6027, 1);
						}
					}
				}
			}
		}

		private void AttackBots(float theMin, float theMax, IHit theHit)
		{
			foreach (Bot.BotPlayer bot in Kernel.GameSession.Actors.Bots)
			{
				// Bots are filtered by the local player's location, and their hp before and after
				// the hit is logged.
				if (bot.Location != Kernel.GameSession.Actors.Player.Location)
				{
					continue;
				}

				Bot.BotBehaviour behaviour	= bot.Behaviour;
				if ((behaviour == null) || (behaviour.Position.x < theMin) || (behaviour.Position.x > theMax))
				{
					continue;
				}

				if ((behaviour.HealthOwner != null) && behaviour.HealthOwner.ValidTarget)
				{
					int hp					= behaviour.Hp;
					behaviour.HealthOwner.GetHit(theHit);

					Debug.Log("Dragon AttackBots() " + hp + " " + behaviour.Hp);

					if (behaviour.Hp <= 0)
					{
						Kernel.GameSession.Statistics.AddAchievment(mOwner, AchievmentType.ID_6027, 1);
					}
				}
			}
		}

		private void AttackPlayers(float theMin, float theMax, IHit theHit)
		{
			foreach (Players.Player player in Kernel.GameSession.Actors.Players)
			{
				// Skips players in another location and players allied with the local player.
				if ((player.Location != Kernel.GameSession.Actors.Player.Location) ||
					Kernel.GameSession.Actors.Player.IsAlly(player))
				{
					continue;
				}

				Actors.ActorBehaviour behaviour	= player.ActorBehaviour;
				if ((behaviour == null) || (behaviour.Position.x < theMin) || (behaviour.Position.x > theMax))
				{
					continue;
				}

				if ((behaviour.HealthOwner != null) && behaviour.HealthOwner.ValidTarget)
				{
					behaviour.HealthOwner.GetHit(theHit);
					if (behaviour.Hp <= 0)
					{
						Kernel.GameSession.Statistics.AddAchievment(mOwner, AchievmentType.ID_6027, 1);
					}
				}
			}
		}

		private void AttackBuildings(float theMin, float theMax, IHit theHit)
		{
			// The castle takes no damage when the local player owns the current land.
			if (Kernel.GameSession.Actors.Player.OwnsCurrentLand())
			{
				return;
			}

			Buildings.BuildingGroup group	= Kernel.GameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand);
			if ((group == null) || (group.Castle.Behaviour == null))
			{
				return;
			}

			if (!group.Castle.Alive)
			{
				return;
			}

			// The castle is hit at most once. The first part with a GameObject inside the range
			// hits the whole castle and returns, and the citadel is checked only when no part is
			// in range.
			foreach (Buildings.CastlePart part in group.Castle.Parts)
			{
				if ((part == null) || (part.GameObject == null))
				{
					continue;
				}

				if ((part.Position.x < theMin) || (part.Position.x > theMax))
				{
					continue;
				}

				group.Castle.GetHit(theHit);
				return;
			}

			Buildings.CastlePart citadel	= group.Castle.Citadel;
			if ((citadel != null) && (citadel.Position.x >= theMin) && (citadel.Position.x <= theMax))
			{
				group.Castle.GetHit(theHit);
			}
		}
	}
}

/*
 * Holds a bot's ordered list of AiBehaviours and gives each one a contiguous range of global
 * action ids as it is added. It routes action events to the behaviour owning an id, converted to
 * that behaviour's local id, and broadcasts target changes and hits to all of them. For the
 * Generate, Find and Capture queries, the behaviours are asked in the order they were added, and
 * the first that reports success wins, so that order sets their priority. Behaviours must all be
 * added before Initialize, since their ids are fixed at add time and Initialize registers the
 * handlers under those ids.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Rpgs;
using Quavetro.Game.Bot.SimpleAi;

namespace Quavetro.Game.Bot.SimpleAi
{
		public class BehaviourStack
		{
				/// <summary>
				/// Ids are handed out starting at 1.
				/// </summary>
				public const byte BeginActionId = 1;
            
				private BotAi mAi;
            
				private List< AiBehaviour > mBehaviours = new List< AiBehaviour > ();
				private List< byte > mRandomActionIds = new List< byte > ();
            
				/// <summary>
				/// One past the last id assigned so far. It is a byte, so the total of all action
				/// counts must stay below 255 for ids to stay distinct and clear of Undefined.
				/// </summary>
				private byte mEndActionId;
            
				public BehaviourStack (BotAi theAi)
				{
						mAi = theAi;
						mEndActionId = BeginActionId;
				}
            
				public BotAi Ai {
						get { return mAi;}
				}
            
				public int ActionCount {
						get { return mEndActionId - BeginActionId;}
				}

				public bool AddBehaviour (AiBehaviour theBehaviour)
				{
						if (mBehaviours.Contains (theBehaviour)) {
								return false;
						}

						// Example: adding BaseBehaviour (3 actions) and then DestroyerBehaviour (3
						// actions) gives them ids 1 to 3 and 4 to 6, leaves mEndActionId at 7 and
						// makes ActionCount 6.
						theBehaviour.Parent = this;
						theBehaviour.BeginActionId = mEndActionId;
						mEndActionId += theBehaviour.GetActionCount ();
            
						mBehaviours.Add (theBehaviour);
						return true;
				}

				public TBehaviour GetBehaviour< TBehaviour > () where TBehaviour:AiBehaviour
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								// Returns the first behaviour in add order that is a TBehaviour,
								// including subclasses, or null if none is.
								TBehaviour a = mBehaviours [i] as TBehaviour;
								if (a != null) {
										return a;
								}
						}
						return null;
				}

				public AiBehaviour GetBehaviourByAction (byte theActionId)
				{
						foreach (AiBehaviour a in mBehaviours) {
								if (a.HaveAction (theActionId)) {
										return a;
								}
						}
						return null;
				}

				public void Clear ()
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								AiBehaviour a = mBehaviours [i];
								a.Parent = null;
						}
						mBehaviours.Clear ();
						mRandomActionIds.Clear ();
						// Resets to the same starting id as BeginActionId, so behaviours added
						// afterwards are numbered from 1 again.
						mEndActionId = 1;
				}

				public bool AddRandomAction (byte theActionId)
				{
						// Duplicates are kept, and each copy raises that id's chance of being
						// drawn.
						mRandomActionIds.Add (theActionId);
						return true;
				}
            
				public bool GenerateRandomAction (out byte theActionId)
				{
						theActionId = (byte)AiBehaviour.Action.Undefined;
						if (mRandomActionIds.Count == 0) {
								return false;
						}

						// The integer overload excludes the upper bound, so each list index is
						// equally likely.
						int random = UnityEngine.Random.Range (0, mRandomActionIds.Count);
            
						theActionId = mRandomActionIds [random];
						return true;
				}

				public void Initialize ()
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								AiBehaviour a = mBehaviours [i];

								a.Initialize ();
						}
				}

				public void BeforeActionStart (byte theActionId)
				{
						AiBehaviour behaviour = GetBehaviourByAction (theActionId);
						byte theLocalActionId = 0;
						// The owning behaviour receives its local id, and ids no behaviour owns
						// are ignored. The same routing is used by OnActionStart, OnActionComplete
						// and OnActionStop.
						if (behaviour != null && behaviour.GetLocalActionId (theActionId, out theLocalActionId)) {
								behaviour.BeforeActionStart (theLocalActionId);
						}
				}

				public bool GenerateSpecialAction (out byte theActionId)
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								if (mBehaviours [i].GenerateSpecialAction (out theActionId)) {
										return true;
								}
						}
						theActionId = (byte)AiBehaviour.Action.Undefined;
						return false;
				}

				public bool GenerateAction (out byte theActionId)
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								if (mBehaviours [i].GenerateAction (out theActionId)) {
										return true;
								}
						}
						theActionId = (byte)AiBehaviour.Action.Undefined;
						return false;
				}
            
				public bool GeneratePassiveAction (out byte theActionId)
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								if (mBehaviours [i].GeneratePassiveAction (out theActionId)) {
										return true;
								}
						}
						theActionId = (byte)AiBehaviour.Action.Undefined;
						return false;
				}

				public bool CanStopAction ()
				{
						// If the current action belongs to a behaviour, that behaviour alone
						// decides. Otherwise stopping is allowed only if every behaviour agrees,
						// which is true for an empty stack.
						AiBehaviour behaviour = GetBehaviourByAction (mAi.ActionId);
						if (behaviour != null) {
								return behaviour.CanStopAction ();
						} else {
								bool result = true;
								int c = mBehaviours.Count;
								for (int i = 0; i < c; ++i) {
										if (!mBehaviours [i].CanStopAction ()) {
												result = false;
												break;
										}
								}
								return result;
						}
				}
            
				public bool CanCaptureTarget (IHpOwner theTarget)
				{
						bool result = false;
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								// The first behaviour that returns true decides. If none does, the
								// result is whatever the last one wrote (false for the default
								// implementation), and false for an empty stack.
								if (mBehaviours [i].CaptureTarget (theTarget, out result)) {
										break;
								}
						}
						return result;
				}
            
				public bool FindTarget (out IHpOwner theTarget)
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								if (mBehaviours [i].FindTarget (out theTarget)) {
										return true;
								}
						}
                
						theTarget = null;
						return false;
				}
            
				public void OnActionStart (byte theActionId)
				{
						AiBehaviour behaviour = GetBehaviourByAction (theActionId);
						byte theLocalActionId = 0;
						if (behaviour != null && behaviour.GetLocalActionId (theActionId, out theLocalActionId)) {
								behaviour.OnActionStart (theLocalActionId);
						}
				}

				public void OnActionComplete (byte theActionId)
				{
						AiBehaviour behaviour = GetBehaviourByAction (theActionId);
						byte theLocalActionId = 0;
						if (behaviour != null && behaviour.GetLocalActionId (theActionId, out theLocalActionId)) {
								behaviour.OnActionComplete (theLocalActionId);
						}
				}

				public void OnActionStop (byte theActionId)
				{
						AiBehaviour behaviour = GetBehaviourByAction (theActionId);
						byte theLocalActionId = 0;
						if (behaviour != null && behaviour.GetLocalActionId (theActionId, out theLocalActionId)) {
								behaviour.OnActionStop (theLocalActionId);
						}
				}

				public void OnTargetChanged (IHpOwner theTarget)
				{
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								mBehaviours [i].OnTargetChanged (theTarget);
						}
				}

				public void GettingHit (int theForce)
				{
						
						int c = mBehaviours.Count;
						for (int i = 0; i < c; ++i) {
								mBehaviours [i].GettingHit (theForce);
						}
				}
		}
}

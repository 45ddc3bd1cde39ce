/*
 * Base class for one AI behaviour that owns a contiguous block of global action ids. The block
 * starts at BeginActionId and is GetActionCount long. The behaviour reaches its CreatureAi through
 * the parent BehaviourStack. Subclasses override the virtual hooks; by default they produce no
 * action and allow stopping.
 */
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna.SimpleAi
{
	public class AiBehaviour
	{
		public enum Action : byte
		{
			/// <summary>
			/// Sentinel id written to the out parameters when no action is produced or an id lies
			/// outside this behaviour's range.
			/// </summary>
			Undefined	= 255,
		}

		protected BehaviourStack mParent;
		protected byte mBeginActionId;

		public byte BeginActionId
		{
			get	{ return mBeginActionId; }
			set { mBeginActionId = value; }
		}

		public CreatureAi Ai
		{
			get { return (mParent != null)? mParent.Ai : null; }
		}

		public BehaviourStack Parent
		{
			get { return mParent; }
			set { mParent = value; }
		}

		public virtual byte GetActionCount()
		{
			return 0;
		}

		public virtual void Initialize()
		{
		}

		public virtual void BeforeActionStart(byte theLocalActionId)
		{
		}

		public virtual bool GenerateSpecialAction(out byte theActionId)
		{
			theActionId	= (byte)Action.Undefined;
			return false;
		}

		public virtual bool GenerateAction(out byte theActionId)
		{
			theActionId	= (byte)Action.Undefined;
			return false;
		}

		public virtual bool GeneratePassiveAction(out byte theActionId)
		{
			theActionId	= (byte)Action.Undefined;
			return false;
		}

		public virtual bool CanStopAction()
		{
			return true;
		}

		public virtual bool FindTarget(out IHpOwner theTarget)
		{
			theTarget	= null;
			return false;
		}

		public virtual void OnActionStart(byte aLocalActionId)
		{
		}

		public virtual void OnActionStop(byte theLocalActionId)
		{
		}

		public virtual void OnActionComplete(byte theLocalActionId)
		{
		}

		public virtual void OnTargetChanged(IHpOwner theTarget)
		{
		}

		public byte GetGlobalActionId(byte theLocalActionId)
		{
			// The byte cast wraps: with a begin of 250 and a local id of 10, the sum of 260
			// becomes 4.
			return (byte)(mBeginActionId + theLocalActionId);
		}

		public bool GetLocalActionId(byte theActionId, out byte theLocalActionId)
		{
			if (HaveAction(theActionId))
			{
				// This branch is reached only when HaveAction holds, so the result is 0 to
				// GetActionCount - 1; for example, begin 4 and id 6 give local 2.
				theLocalActionId	= (byte)(theActionId - mBeginActionId);
				return true;
			}
			else
			{
				theLocalActionId	= (byte)Action.Undefined;
				return false;
			}
		}

		public bool HaveAction(byte theActionId)
		{
			// The range is half-open and checked in int arithmetic: begin 4 with count 4 accepts
			// ids 4 to 7, and a count of 0 accepts none.
			return	(theActionId >= mBeginActionId) && (theActionId < (mBeginActionId + GetActionCount()));
		}
	}
}

/*
 * Holds the game session set through IChild.Parent and exposes it as GameSession; its lifecycle
 * hooks are empty virtuals for subclasses.
 */
namespace Quavetro.Game.Session
{
	public abstract class SessionChild : ISessionChild
	{
		#region Constructor
		protected SessionChild()
		{
		}
		#endregion

		#region IChild implementation
		/// <summary>
		/// Parent items
		/// </summary>
		object Engine.Common.IChild.Parent
		{
			get
			{
				return mGameSession;
			}
			
			set
			{
				// Because of the as cast, a parent that is not an IGameSession is stored as null.
				mGameSession = value as IGameSession;
			}
		}
		#endregion

		#region Implementation of ISessionChild
		public IGameSession GameSession
		{
			get
			{
				return mGameSession;
			}
		}

		#endregion

		#region Implementation of IResettable
		public virtual void Expose()
		{
		}

		public virtual void Dispose()
		{
		}

		public virtual void OnStartSession(IGameSession theGameSession)
		{
		}

		public virtual void OnStopSession(IGameSession theGameSession)
		{
		}

		public void Reset()
		{
			// Runs any subclass overrides of Dispose and then Expose; with no overrides, Reset
			// does nothing.
			Dispose();
			Expose();
		}
		#endregion

		#region Fields

		protected IGameSession mGameSession;

		#endregion
	}
}

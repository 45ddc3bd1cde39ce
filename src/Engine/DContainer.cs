using System;
using Autofac;

namespace Engine
{
	//================================================================================
	// Глобальный контейнер зависимостей (Autofac).
	// Ядро игры строит контейнер и отдаёт его сюда через Expose; все остальные
	// получают сервисы через Resolve/TryResolve.
	public static class DContainer
	{
		private static IContainer mContainer;

		//-------------------------------------------------
		public static IContainer Container
		{
			get { return mContainer; }
		}

		//-------------------------------------------------
		public static void Expose(IContainer theContainer)
		{
			mContainer = theContainer;
		}

		public static void Dispose()
		{
			IContainer aContainer = mContainer;
			mContainer = null;

			if (aContainer != null)
			{
				aContainer.Dispose();
			}
		}

		//-------------------------------------------------
		// Бросает исключение, если сервис не зарегистрирован
		public static T Resolve<T>()
		{
			return GetContainer().Resolve<T>();
		}

		public static T ResolveNamed<T>(string theName)
		{
			return GetContainer().ResolveNamed<T>(theName);
		}

		//-------------------------------------------------
		public static bool TryResolve<T>(out T theValue)
		{
			object anInstance;
			if (mContainer != null && mContainer.TryResolve(typeof(T), out anInstance) && anInstance is T)
			{
				theValue = (T)anInstance;
				return true;
			}

			theValue = default(T);
			return false;
		}

		public static bool TryResolveNamed<T>(string theName, out T theValue)
		{
			object anInstance;
			if (mContainer != null && theName != null && mContainer.TryResolveNamed(theName, typeof(T), out anInstance) && anInstance is T)
			{
				theValue = (T)anInstance;
				return true;
			}

			theValue = default(T);
			return false;
		}

		//-------------------------------------------------
		private static IContainer GetContainer()
		{
			if (mContainer == null)
			{
				throw new InvalidOperationException("DContainer: the container is not exposed");
			}

			return mContainer;
		}
	}
	//================================================================================
}

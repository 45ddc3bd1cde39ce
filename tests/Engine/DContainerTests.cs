using Autofac;
using Engine;
using Engine.Localization;
using Xunit;

namespace Tests.EngineLibrary
{
	[Collection("EngineHost")]
	public class DContainerTests
	{
		[Fact]
		public void ResolvesWhatWasRegisteredAndTryResolveSaysFalseOtherwise()
		{
			ContainerBuilder aBuilder = new ContainerBuilder();
			aBuilder.RegisterType<Manager>().As<ILocalization>().SingleInstance();
			aBuilder.RegisterInstance("Prefabs").Named<string>("Prefabs");
			DContainer.Expose(aBuilder.Build());
			try
			{
				Assert.Same(DContainer.Resolve<ILocalization>(), DContainer.Resolve<ILocalization>());
				Assert.Equal("Prefabs", DContainer.ResolveNamed<string>("Prefabs"));

				TagHandler aHandler;
				Assert.False(DContainer.TryResolve(out aHandler));
				Assert.Null(aHandler);
				Assert.ThrowsAny<System.Exception>(() => DContainer.Resolve<TagHandler>());
			}
			finally
			{
				DContainer.Dispose();
			}
		}
	}
}

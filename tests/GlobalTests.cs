using NhibernateTools.Providers;
using NhibernateTools.Session;
using PELVOMEX.Services;
using Skolplatsen.Common.IoC;
using System;
using System.Reflection;
using System.ServiceModel.Description;
using Xunit;

namespace PELVOMEX.Services.Tests
{
    public class GlobalTests
    {
        private static void Handle(Global global, string handler)
        {
            typeof(Global).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(global, new object[] { global, EventArgs.Empty });
        }

        [Fact]
        public void ApplicationLife()
        {
            var global = new Global();
            Handle(global, "Application_Start");

            var debug = (ServiceDebugBehavior)IoC.Instance.Container.Resolve<IServiceBehavior>();
            Assert.False(debug.IncludeExceptionDetailInFaults);
            Assert.True(debug.HttpHelpPageEnabled);
            Assert.True(IoC.Instance.Container.Resolve<ServiceMetadataBehavior>().HttpGetEnabled);

            var provider = SessionLocator.I.Get<ISessionProvider>();
            var session = provider.GetSession();
            Assert.True(session.IsOpen);
            Handle(global, "Application_EndRequest");
            Assert.False(session.IsOpen);
            Assert.True(provider.GetSession().IsOpen);
        }
    }
}

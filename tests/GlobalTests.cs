/*
 * Drives the Global lifecycle handlers through reflection against a local SQL Server protocol
 * endpoint backed by a temporary SQLite file, and checks the BLLGeneric URL helpers.
 * ApplicationLife depends on its order of steps, because each assertion reads state that earlier
 * handlers leave in static singletons and the static container.
 */
using NhibernateTools.Providers;
using NhibernateTools.Session;
using PELVOMEX.Services;
using Skolplatsen.BLL;
using Skolplatsen.BLL.Contexts;
using Skolplatsen.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.ServiceModel.Description;
using System.Threading;
using System.Web;
using Xunit;

namespace PELVOMEX.Services.Tests
{
    public class GlobalTests
    {
        /// <summary>
        /// Passes the Global itself as sender, with EventArgs.Empty; an unknown handler name makes
        /// GetMethod return null, so Invoke then fails.
        /// </summary>
        private static void Handle(Global global, string handler)
        {
            typeof(Global).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(global, new object[] { global, EventArgs.Empty });
        }

        [Fact]
        public void ApplicationLife()
        {
            var database = Path.GetTempFileName();
            // The background thread lets the listener end with the test run; the empty temp file
            // becomes its SQLite database.
            new Thread(() => SqlServer.Main(new[] { "1433", database })) { IsBackground = true }.Start();
            var global = new Global();
            Handle(global, "Application_Start");
            using (var con = new SqlConnection(ConfigurationManager.ConnectionStrings["MainConnectionString"].ConnectionString))
            {
                con.Open();
                new SqlCommand(File.ReadAllText("kund.sql"), con).ExecuteNonQuery();
                // Customer 1's test address has upper-case letters and a trailing slash, while
                // customer 2's has neither, so the host map must normalize both.
                new SqlCommand("insert into kund (id, internet_adress_test, domanrestriktion) values "
                    + "(1, 'http://Test.Alby.example/', 1), (2, 'http://test.bro.example', 0)", con).ExecuteNonQuery();
            }

            var debug = (ServiceDebugBehavior)Global.Container.Resolve<IServiceBehavior>();
            Assert.False(debug.IncludeExceptionDetailInFaults);
            Assert.True(debug.HttpHelpPageEnabled);
            var metadata = Global.Container.Resolve<ServiceMetadataBehavior>();
            Assert.True(metadata.HttpGetEnabled);

            var provider = SessionLocator.I.Get<ISessionProvider>();
            var session = provider.GetSession();
            Assert.Equal(2, Convert.ToInt32(session.CreateSQLQuery("select count(*) from kund").UniqueResult()));
            // Request end closes the session already handed out, yet the provider then supplies a
            // fresh open one.
            Handle(global, "Application_EndRequest");
            Assert.False(session.IsOpen);
            Assert.True(provider.GetSession().IsOpen);

            // Installs a fake request for customer 2's host before BeginRequest builds the
            // context.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://test.bro.example/a.svc", ""), new HttpResponse(TextWriter.Null));
            Handle(global, "Application_BeginRequest");
            var context = (SkolplatsenContextImpl)SkolplatsenCommon.I.SkolplatsenContext;
            Assert.Equal(new Dictionary<string, int> { { "test.alby.example", 1 }, { "test.bro.example", 2 } }, context.Kundids);
            // Customer 2's row sets no Anvidgenererare, so 0 is expected.
            Assert.Equal(0, ((SkolplatsenKundContextImpl)context.KundContextList[2]).Kund.Anvidgenererare);
            // End runs on a new Global instance, so its effect must reach the static container;
            // after it, a different metadata behavior instance is resolved.
            Handle(new Global(), "Application_End");
            Assert.NotSame(metadata, Global.Container.Resolve<ServiceMetadataBehavior>());
        }

        [Fact]
        public void KundUrlOchMiljo()
        {
            // The scheme is dropped, the case lowered and the port kept; without a "//", the
            // string is cut at its first slash.
            Assert.Equal("test.alby.example:8080", BLLGeneric.HamtaKundUrlFranUrl("http://Test.Alby.example:8080/a.svc"));
            Assert.Equal("alby.example", BLLGeneric.HamtaKundUrlFranUrl("Alby.example/a.svc"));
            Assert.True(BLLGeneric.ArTestMiljoUrl("http://test.alby.example/a.svc"));
            Assert.True(BLLGeneric.ArUtbildningsMiljoUrl("https://UTB.alby.example/"));
            // "test." or "utb." counts only at the start of the host, not in the path.
            Assert.False(BLLGeneric.ArTestMiljoUrl("http://alby.example/test.utb.svc") || BLLGeneric.ArUtbildningsMiljoUrl("http://alby.example/utb.svc"));
        }
    }
}

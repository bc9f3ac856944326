/*
 * Hosts a WCF service application. At start it sets up log4net, a Castle Windsor container with
 * the WCF facility and Windsor.config, and an NHibernate Burrow workspace, and registers
 * WCFSessionProvider as the session provider. At the start of every request it reads all rows of
 * the kund table with plain ADO.NET. It maps each customer's address for the current environment
 * to its ID, then replaces the shared Skolplatsen contexts. At request end it closes the Burrow
 * workspace. WCFSessionProvider reopens that workspace when it is not ready, so sessions can still
 * be requested after a close.
 */
using Castle.Facilities.WcfIntegration;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using log4net.Config;
using NHibernate.Burrow;
using NHibernate.Context;
using NhibernateTools.Providers;
using NhibernateTools.Session;
using Skolplatsen.BLL;
using Skolplatsen.BLL.Contexts;
using Skolplatsen.Common;
using Skolplatsen.Common.Contexts;
using Skolplatsen.Common.IoC;
using Skolplatsen.DOM.Domain;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Description;
using System.Web;
using System.Web.Security;

namespace PELVOMEX.Services
{
    public class Global : HttpApplication
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
              (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once, when the class is first used, and shared by every request that loads
        /// customers.
        /// </summary>
        private static string connectionString = ConfigurationManager.ConnectionStrings["MainConnectionString"].ConnectionString;


        protected void Application_Start(object sender, EventArgs e)
        {
            // Configured before the first log call, so the startup warning below is written with
            // the loaded log4net settings.
            XmlConfigurator.Configure();
            log.Warn("Applikationen startar");

            var debugBehavior = new ServiceDebugBehavior();
            debugBehavior.IncludeExceptionDetailInFaults = false;
            debugBehavior.HttpHelpPageEnabled = true;
            var metadataBehavior = new ServiceMetadataBehavior();
            metadataBehavior.HttpGetEnabled = true;
            var basicHttpBinding = new BasicHttpBinding();

            basicHttpBinding.Namespace = "http://vendor.example";
            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;

            // The facility is added before Windsor.config is installed. The metadata behavior's
            // httpGetEnabled comes from the HttpsGetEnabled app setting, and Convert.ToBoolean
            // gives false when that setting is missing.
            IoC.Instance.Container.AddFacility<WcfFacility>().Install(Castle.Windsor.Installer.Configuration.FromXmlFile("Windsor.config")).Register(
              Component.For<IServiceBehavior>().Instance(debugBehavior),
              Component.For<ServiceMetadataBehavior>().DependsOn(new
              {
                  httpGetEnabled = Convert.ToBoolean(ConfigurationManager.
                      AppSettings["HttpsGetEnabled"])
              })
              );

            // Kept in a static property so Application_End can dispose the container.
            Container = IoC.Instance.Container;

            BurrowFramework framework = new BurrowFramework();

            // Opens the workspace at start. Application_EndRequest closes it, and
            // WCFSessionProvider reopens it when it is not ready.
            framework.InitWorkSpace();

            // Hands this framework to SessionLocator.I as the ISessionProvider.
            SessionLocator.I.Register<ISessionProvider>(new WCFSessionProvider(framework));

        }

        /// <summary>
        /// Ladda kund-objektet och skapa SkolplatsenContext utifrån
        /// aktuell url
        /// </summary>
        private void LaddaKund()
        {

            //Skolplatsen-kunder
            var kundContextList = new Dictionary<int, ISkolplatsenKundContext>();
            // Holds every customer row read below, in reader order.
            var kunder = new List<Kund>();

            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                // The using block disposes the connection. The finally block also closes the
                // reader and connection if an exception occurs while reading.
                using (con = new SqlConnection(connectionString))
                {
                    con.Open();

                    // Columns are read by name below, so the kund table must keep these column
                    // names.
                    SqlCommand cmd = new SqlCommand("select * from kund", con);

                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        var persistentKund = new Kund(Convert.ToInt32(rdr["id"]));
                        // A NULL text column becomes an empty string, because DBNull.ToString
                        // returns one.
                        persistentKund.Namn = rdr["namn"].ToString();
                        persistentKund.Adress = rdr["adress"].ToString();
                        persistentKund.Postadress = rdr["postadress"].ToString();
                        persistentKund.Postnr = rdr["postnr"].ToString();
                        persistentKund.Telefonnr = rdr["telefonnr"].ToString();
                        persistentKund.Kontaktperson = rdr["kontaktperson"].ToString();
                        persistentKund.Startsiderubrik = rdr["startsiderubrik"].ToString();
                        persistentKund.Startsidepresentation = rdr["startsidepresentation"].ToString();
                        persistentKund.InternetAdressTest = rdr["internet_adress_test"].ToString();
                        persistentKund.InternetAdressUtb = rdr["internet_adress_utb"].ToString();
                        persistentKund.InternetAdressProd = rdr["internet_adress_prod"].ToString();
                        persistentKund.KontaktTelefon = rdr["kontakt_telefon"].ToString();
                        persistentKund.KontaktEpost = rdr["kontakt_epost"].ToString();
                        persistentKund.Epost = rdr["epost"].ToString();
                        persistentKund.Domanrestriktion = Convert.ToBoolean(rdr["domanrestriktion"]);
                        int anvidg;
                        // A NULL or non-numeric value leaves anvidg at 0, so a NULL column gives
                        // Anvidgenererare = 0.
                        int.TryParse(rdr["anvidgenererare"].ToString(), out anvidg);
                        persistentKund.Anvidgenererare = anvidg;

                        persistentKund.LogoAdmin = rdr["logo_Admin"].ToString();
                        persistentKund.LogoLMS = rdr["logo_LMS"].ToString();

                        kunder.Add(persistentKund);

                    }

                }
            }
            finally
            {
                if (rdr != null) rdr.Close();
                if (con != null) con.Close();
            }

            // The URL map is built from the full customer list before any context is created.
            var kundids = SetupKundids(kunder);

            foreach (var kund in kunder)
            {
                // Dictionary.Add throws ArgumentException if two rows share an ID.
                kundContextList.Add(kund.ID, new SkolplatsenKundContextImpl(kund));

            }

            // Both shared contexts are replaced on every request, so they always reflect the table
            // as read by the latest request.
            SkolplatsenCommon.I.SkolplatsenContext = new SkolplatsenContextImpl(kundids, kundContextList);
            SkolplatsenCommon.I.SkolplatsenUserContext = new SkolplatsenUserContextImpl();
        }

        /// <summary>
        /// Picks the test, training or production address column based on the current request URL.
        /// Each chosen address is passed through HamtaKundUrlFranUrl to form the key, and the value
        /// is the customer ID. ToDictionary throws if two customers reduce to the same key.
        /// HttpContext.Current must be set, so this works only during a request.
        /// </summary>
        private static Dictionary<string, int> SetupKundids(List<Kund> kunder)
        {
            var url = HttpContext.Current.Request.Url.ToString();
            Dictionary<string, int> urlKundId;

            if (BLLGeneric.ArTestMiljoUrl(url))
            {
                urlKundId = kunder.ToDictionary(k => BLLGeneric.HamtaKundUrlFranUrl(k.InternetAdressTest), k => k.ID);
            }
            else if (BLLGeneric.ArUtbildningsMiljoUrl(url))
            {
                urlKundId = kunder.ToDictionary(k => BLLGeneric.HamtaKundUrlFranUrl(k.InternetAdressUtb), k => k.ID);
            }
            else
            {
                urlKundId = kunder.ToDictionary(k => BLLGeneric.HamtaKundUrlFranUrl(k.InternetAdressProd), k => k.ID);
            }
            return urlKundId;
        }

        protected void Application_End(object sender, EventArgs e)
        {
            log.Warn("Applikationen stoppar");
            // Skipped when startup failed before the container was assigned.
            if (Container != null)
                Container.Dispose();
        }

        public static IWindsorContainer Container { get; private set; }

        /// <summary>
        /// Reloads every customer from the database at the start of each request.
        /// </summary>
        private void Application_BeginRequest(Object sender, EventArgs e)
        {
            LaddaKund();
        }

        private void Application_EndRequest(Object sender, EventArgs e)
        {
            // A fresh BurrowFramework instance is used to close the workspace that the startup
            // code or the session provider opened.
            BurrowFramework framework = new BurrowFramework();
            framework.CloseWorkSpace();
        }

    }

    /// <summary>
    /// Gives out NHibernate sessions from the persistence unit PersistenceUnit1 through the
    /// BurrowFramework passed in at startup.
    /// </summary>
    class WCFSessionProvider : ISessionProvider
    {
        private readonly BurrowFramework _framework;
        public BurrowFramework Framework
        {
            get { return _framework; }
        }

        public WCFSessionProvider(BurrowFramework framework)
        {
            _framework = framework;
        }

        /// <summary>
        /// The type argument is ignored, so this returns the same session source as the overload
        /// without T.
        /// </summary>
        public NHibernate.ISession GetSession<T>()
        {
            // Reopens the workspace if it was closed by Application_EndRequest or never opened,
            // before a session is requested.
            if (!_framework.WorkSpaceIsReady)
            {
                _framework.InitWorkSpace();
            }
            return _framework.GetSession("PersistenceUnit1");
        }

        public NHibernate.ISession GetSession()
        {
            if (!_framework.WorkSpaceIsReady)
            {
                _framework.InitWorkSpace();
            }
            return _framework.GetSession("PersistenceUnit1");
        }
    }


}

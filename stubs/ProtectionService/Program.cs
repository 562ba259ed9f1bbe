// Stand-in for the online protection service (sign-in and the account's project list): hosts the
// service contract of ValraVel.PublicProtectionService over WCF BasicHttpBinding and answers from an
// XML data file of accounts and their projects, read anew on every call.
// ProtectionService.exe ADDRESS [DATAFILE]
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using ValraVel.PublicProtectionService;

namespace ProtectionServiceStub
{
    // Mono hands a thrown FaultException's reason to the client only with the exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ProtectionService : IPublicProtectionService
    {
        private readonly string _dataFile;

        public ProtectionService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public Subscription SignIn(string login, string password)
        {
            var subscription = FindAccount(login, password).Element("subscription");
            return new Subscription
            {
                Name = (string)subscription.Attribute("name"),
                MaxProjects = (int)subscription.Attribute("maxProjects"),
                MaxModuleSizeMb = (long)subscription.Attribute("maxModuleSizeMb"),
                ClientsSupported = new int[0],
                AllowProtectionSchemeOnline = (bool?)subscription.Attribute("online") ?? false,
                AllowProtectionSchemeSemiOnline = (bool?)subscription.Attribute("semiOnline") ?? false,
                AllowProtectionSchemeOffline = (bool?)subscription.Attribute("offline") ?? false
            };
        }

        public ProjectShortDetails[] GetAllIProtectableProj(string login, string password)
        {
            return FindAccount(login, password).Elements("project").Select(p => new ProjectShortDetails
            {
                PublicId = (Guid)p.Attribute("id"),
                ProjectName = (string)p.Attribute("name"),
                ProductName = (string)p.Attribute("product"),
                Status = (ProjectStatus)Enum.Parse(typeof(ProjectStatus), (string)p.Attribute("status")),
                PurchaseLicensesPage = (string)p.Attribute("licenses"),
                PurchaseRenewalsPage = (string)p.Attribute("renewals"),
                PurchaseOfflineLicensesPage = (string)p.Attribute("offlineLicenses"),
                PurchaseOfflineRenewalsPage = (string)p.Attribute("offlineRenewals"),
                PopupSupportType = (PopupSupportType)Enum.Parse(typeof(PopupSupportType), (string)p.Attribute("supportType")),
                SupportEmail = (string)p.Attribute("email"),
                SupportPage = (string)p.Attribute("page")
            }).ToArray();
        }

        private XElement FindAccount(string login, string password)
        {
            var account = XDocument.Load(_dataFile).Root.Elements("account")
                .FirstOrDefault(a => (string)a.Attribute("login") == login && (string)a.Attribute("password") == password);
            if (account == null)
                throw new FaultException("Wrong login or password");
            return account;
        }

        public static ServiceHost Open(string address, string dataFile)
        {
            var host = new ServiceHost(new ProtectionService(dataFile), new Uri(address));
            host.AddServiceEndpoint(typeof(IPublicProtectionService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        private static void Main(string[] args)
        {
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
            using (Open(args[0], dataFile))
            {
                Console.WriteLine("Protection service stand-in on {0}, data {1}", args[0], dataFile);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

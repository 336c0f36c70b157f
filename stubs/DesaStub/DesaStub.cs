// Stand-in for the three DESA services (SIP submission, SIP output, DEA administration), for the
// tests and the example. It answers SOAP over HTTP on 127.0.0.1, keeps its state in memory and
// reads and writes the proxies' own request and response classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Telvovio.Desa.Server.DEAAdminWebReference;
using Telvovio.Desa.Server.SipOutputWebReference;
using Telvovio.Desa.Server.SipSubmissionWebReference;

namespace Telvovio.Desa.Stub
{
    public class DesaStub
    {
        public const string SipSubmissionPath = "desa/SIPSubmissionService";
        public const string SipOutputPath = "desa/SIPOutputInterfaceService";
        public const string DEAAdminPath = "desa/DEAAdminInterfaceService";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        private class Package
        {
            public AsyncSubmitPackageStartRequest Start;
            public DateTime Ended = DateTime.MinValue;
        }

        private class Dip
        {
            public string[] Ids;
            public bool Rejected;
            public bool SendByEmail;
        }

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_sAuth;
        private readonly Dictionary<string, Type> m_Services = new Dictionary<string, Type>();
        private readonly Dictionary<string, Package> m_Packages = new Dictionary<string, Package>();
        private readonly Dictionary<string, Dip> m_Dips = new Dictionary<string, Dip>();
        private readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
        private int m_nLastId = 0;

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/. With a login, every request must carry
        /// matching HTTP Basic credentials.
        /// </summary>
        public DesaStub(int port, string login, string password)
        {
            this.BaseUrl = "http://127.0.0.1:" + port + "/";
            if (login != null)
                this.m_sAuth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
            this.m_Services["/" + SipSubmissionPath] = typeof(SIPSubmissionService);
            this.m_Services["/" + SipOutputPath] = typeof(SIPOutputInterfaceService);
            this.m_Services["/" + DEAAdminPath] = typeof(DEAAdminInterfaceService);
            this.m_Listener.Prefixes.Add(this.BaseUrl);
            this.m_Listener.Start();
            Thread t = new Thread(this.Serve);
            t.IsBackground = true;
            t.Start();
        }

        public static void Main(string[] args)
        {
            DesaStub stub = new DesaStub(int.Parse(args[0]), args.Length > 2 ? args[1] : null, args.Length > 2 ? args[2] : null);
            foreach (string path in new[] { SipSubmissionPath, SipOutputPath, DEAAdminPath })
                Console.WriteLine(stub.BaseUrl + path);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx = this.m_Listener.GetContext();
                try
                {
                    this.Answer(ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
                ctx.Response.Close();
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            Type service;
            if (!this.m_Services.TryGetValue(ctx.Request.Url.AbsolutePath, out service))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            if (this.m_sAuth != null && ctx.Request.Headers["Authorization"] != this.m_sAuth)
            {
                ctx.Response.StatusCode = 401;
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"DESA\"");
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            XmlElement op = doc.GetElementsByTagName("Body", SoapNs)[0].ChildNodes.OfType<XmlElement>().First();

            object resp = null;
            string fault = null;
            Type reqType = service.Assembly.GetType(service.Namespace + "." + op.LocalName);
            try
            {
                if (reqType == null || !typeof(Telvovio.Desa.Server.DesaRequest).IsAssignableFrom(reqType))
                    throw new InvalidOperationException("Neznámá operace [" + op.LocalName + "]");
                object req = new XmlSerializer(reqType, new XmlRootAttribute(op.LocalName) { Namespace = op.NamespaceURI }).Deserialize(new XmlNodeReader(op));
                resp = this.Handle(req);
            }
            catch (InvalidOperationException ex)
            {
                fault = ex.Message;
            }

            ctx.Response.ContentType = "text/xml; charset=utf-8";
            if (fault != null)
                ctx.Response.StatusCode = 500;
            using (XmlWriter w = XmlWriter.Create(ctx.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                if (fault != null)
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", fault);
                    w.WriteEndElement();
                }
                else
                {
                    new XmlSerializer(resp.GetType(), new XmlRootAttribute(resp.GetType().Name) { Namespace = op.NamespaceURI }).Serialize(w, resp);
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        private object Handle(object request)
        {
            switch (request)
            {
                case AsyncSubmitPackageStartRequest r:
                    string idSIPVersion = this.NewId("SIP");
                    this.m_Packages[idSIPVersion] = new Package { Start = r };
                    return new AsyncSubmitPackageStartResponse { idSIPVersion = idSIPVersion };
                case AsyncSubmitPackageEndRequest r:
                    if (!this.m_Packages.ContainsKey(r.idSIPVersion))
                        return new AsyncSubmitPackageEndResponse { retCode = "Neznámé idSIPVersion [" + r.idSIPVersion + "]" };
                    this.m_Packages[r.idSIPVersion].Ended = DateTime.UtcNow;
                    return new AsyncSubmitPackageEndResponse { retCode = "OK" };
                case GetPackageStatusRequest r:
                    Package p = this.FindPackage(r.idSIPVersion);
                    bool received = p.Ended != DateTime.MinValue;
                    return new GetPackageStatusResponse
                    {
                        producerSIPID = p.Start.producerSIPID,
                        packageStateCode = received ? "AI_RECEIVED" : "",
                        packageStateText = received ? "Balíček přijat" : "Balíček nebyl odeslán"
                    };
                case GetPackageChangesRequest r:
                    return new GetPackageChangesResponse
                    {
                        changeList = this.EndedSince(r.startByTime).Select(id => new PackageChanges { idSIPVersion = id, packageStateCode = "AI_RECEIVED" }).ToArray()
                    };

                case RequestDIPRequest r:
                    Dip dip = new Dip { Ids = r.packageList.Select(x => x.idSIPVersion).ToArray(), SendByEmail = r.sendByEmailSpecified && r.sendByEmail };
                    dip.Rejected = !dip.Ids.All(this.m_Packages.ContainsKey);
                    string idDIP = this.NewId("DIP");
                    this.m_Dips[idDIP] = dip;
                    return new RequestDIPResponse { idDIP = idDIP, DIPState = dip.Rejected ? "DIP_REJECT" : "DIP_CREATED" };
                case GetDIPStatusRequest r:
                    dip = this.FindDip(r.idDIP);
                    return new GetDIPStatusResponse { DIPState = dip.Rejected ? "DIP_REJECT" : dip.SendByEmail ? "DIP_SENT" : "DIP_READY" };
                case GetDIPContentRequest r:
                    dip = this.FindDip(r.idDIP);
                    if (dip.Rejected)
                        throw new InvalidOperationException("DIP [" + r.idDIP + "] byl odmítnut");
                    XElement content = new XElement("DIP", new XAttribute("idDIP", r.idDIP), dip.Ids.Select(id => new XElement("package",
                        new XAttribute("idSIPVersion", id),
                        new XAttribute("producerSIPID", this.m_Packages[id].Start.producerSIPID),
                        new XAttribute("fileSize", this.m_Packages[id].Start.fileSize),
                        new XAttribute("fileCheckSum", this.m_Packages[id].Start.fileCheckSum))));
                    return new GetDIPContentResponse { DIPContent = Encoding.UTF8.GetBytes(content.ToString()) };
                case GetRDProcessPackagesRequest r:
                    return new GetRDProcessPackagesResponse
                    {
                        packageList = this.EndedSince(r.startByTime).Select(id => new RDPackage { idSIPVersion = id, rdState = "RD_ARCHIVE", rdProcState = "RDP_SELECT" }).ToArray()
                    };

                case uploadNomenclatureRequest r:
                    List<ImportProblemStatus> problems = CheckXml(r.contentXML);
                    if (r.validityToSpecified && r.validityTo < r.validityFrom)
                        problems.Add(new ImportProblemStatus { csType = "ERROR", text = "validityTo je dříve než validityFrom" });
                    return new uploadNomenclatureResponse { importProblems = problems.ToArray() };
                case updateNomenclatureRequest r:
                    return new updateNomenclatureResponse { importProblems = CheckXml(r.contentXML).ToArray() };
                case uploadExternalNomenclatureRequest r:
                    return new uploadExternalNomenclatureResponse { importProblems = CheckXml(r.contentXML).ToArray() };
                case setupUserRequest r:
                    User u;
                    if (!this.m_Users.TryGetValue(r.login, out u))
                        this.m_Users[r.login] = u = new User { login = r.login, roles = new Role[0], locations = new Location[0] };
                    u.name = r.name;
                    u.surname = r.surname;
                    u.email = r.email;
                    u.isSuperAdmin = r.isSuperAdminSpecified && r.isSuperAdmin;
                    return new setupUserResponse { status = "OK" };
                case deleteUserRequest r:
                    return new deleteUserResponse { status = this.m_Users.Remove(r.login) ? "OK" : UnknownUser(r.login) };
                case setUserRolesRequest r:
                    if (!this.m_Users.TryGetValue(r.login, out u))
                        return new setUserRolesResponse { status = UnknownUser(r.login) };
                    u.roles = r.roles ?? new Role[0];
                    return new setUserRolesResponse { status = "OK" };
                case setUserLocationsRequest r:
                    if (!this.m_Users.TryGetValue(r.login, out u))
                        return new setUserLocationsResponse { status = UnknownUser(r.login) };
                    u.locations = r.locations ?? new Location[0];
                    return new setUserLocationsResponse { status = "OK" };
                default:
                    return new getUsersResponse { status = "OK", users = this.m_Users.Values.ToArray() };
            }
        }

        private string NewId(string prefix)
        {
            return prefix + (++this.m_nLastId);
        }

        private Package FindPackage(string idSIPVersion)
        {
            Package p;
            if (!this.m_Packages.TryGetValue(idSIPVersion, out p))
                throw new InvalidOperationException("Neznámé idSIPVersion [" + idSIPVersion + "]");
            return p;
        }

        private Dip FindDip(string idDIP)
        {
            Dip d;
            if (!this.m_Dips.TryGetValue(idDIP, out d))
                throw new InvalidOperationException("Neznámé idDIP [" + idDIP + "]");
            return d;
        }

        private IEnumerable<string> EndedSince(DateTime startByTime)
        {
            return this.m_Packages.Where(kv => kv.Value.Ended != DateTime.MinValue && kv.Value.Ended >= startByTime.ToUniversalTime()).Select(kv => kv.Key);
        }

        private static string UnknownUser(string login)
        {
            return "Neznámý login [" + login + "]";
        }

        private static List<ImportProblemStatus> CheckXml(byte[] contentXML)
        {
            List<ImportProblemStatus> problems = new List<ImportProblemStatus>();
            try
            {
                new XmlDocument().Load(new System.IO.MemoryStream(contentXML));
            }
            catch (XmlException ex)
            {
                problems.Add(new ImportProblemStatus { csType = "ERROR", text = ex.Message });
            }
            return problems;
        }
    }
}

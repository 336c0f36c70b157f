/*
 * Tests the GDesaConnector checks that need no working service: constructor and argument
 * validation, state-name mappings, and the error from an unanswered call. FreePort and Connect are
 * also used by GDesaConnectorJobsTests. The last two tests run their own listener. The connector's
 * call runs in a Task while the test thread accepts the request and reads the Authorization header
 * or the client certificate; the test thread then lets the call fail and waits for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Telvovio.Desa.Server.DEAAdminWebReference;
using Telvovio.Desa.Server.SipOutputWebReference;
using Telvovio.Desa.Server.SipSubmissionWebReference;
using Telvovio.Desa.Stub;
using Telvovio.General;
using Xunit;

namespace Telvovio.Desa.Server.Tests
{
    /// <summary>
    /// Checks that fail before any request goes out, and a service that can't be reached.
    /// </summary>
    public class GDesaConnectorTests
    {
        /// <summary>
        /// Port 0 lets the operating system choose an unused loopback port. The listener is stopped
        /// at once, so the caller gets only the number and binds it later.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Appends the stub's three paths to one base and uses basic authentication with "desa" as
        /// both logins. Only the password differs between callers.
        /// </summary>
        public static GDesaConnector Connect(string baseUrl, string password)
        {
            return new GDesaConnector(baseUrl + DesaStub.SipSubmissionPath, baseUrl + DesaStub.SipOutputPath, baseUrl + DesaStub.DEAAdminPath
                , GDesaAuthTypeEnum.basic, "desa", "desa", password, 7);
        }

        /// <summary>
        /// Nothing listens on this port once FreePort has stopped its listener, so any request
        /// through Nowhere fails to connect.
        /// </summary>
        private static readonly GDesaConnector Nowhere = Connect("http://127.0.0.1:" + FreePort() + "/", "secret");

        private static void AssertCodes(int excCode, int resCode, GException e)
        {
            Assert.Equal(excCode, e.ExcCode);
            Assert.Equal(resCode, e.ResCode);
        }

        [Fact]
        public void Constructor_RequiresDesaLoginAndTheLoginOrCertPathOfItsAuthType()
        {
            // An empty DESA login fails even for windows. With it set, basic fails on an empty
            // login and clientCert fails on an empty certificate path, both read from the sixth
            // argument. Service URLs are not checked here.
            AssertCodes(23514007, 23514002, Assert.Throws<GException>(() => new GDesaConnector("a", "b", "c", GDesaAuthTypeEnum.windows, "", "", "", 1)));
            AssertCodes(23514016, 23514007, Assert.Throws<GException>(() => new GDesaConnector("a", "b", "c", GDesaAuthTypeEnum.basic, "desa", "", "pwd", 1)));
            AssertCodes(23514017, 23514008, Assert.Throws<GException>(() => new GDesaConnector("a", "b", "c", GDesaAuthTypeEnum.clientCert, "desa", "", "pwd", 1)));

            // windows needs neither a login nor a certificate path
            new GDesaConnector("a", "b", "c", GDesaAuthTypeEnum.windows, "desa", "", "", 1);
        }

        /// <summary>
        /// GArgumentNullException is a GException whose ResCode is always 23514003 in these checks.
        /// The ExcCode tells which check fired, and the message names the parameter.
        /// </summary>
        private static void AssertArgument(int excCode, string paramName, Action call)
        {
            GArgumentNullException e = Assert.Throws<GArgumentNullException>(call);
            AssertCodes(excCode, 23514003, e);
            Assert.Contains(paramName, e.Message);
        }

        [Fact]
        public void PublicCalls_RejectEmptyArgumentsBeforeAnyRequest()
        {
            // Assert.Throws needs the exact type, so a request reaching Nowhere's dead port would
            // surface as a communication GException and fail the check. Null, empty strings, empty
            // arrays and an empty stream are all rejected first.
            GDesaConnector c = Nowhere;
            Stream empty = new MemoryStream();
            AssertArgument(23514003, "producerSipId", () => c.AsyncSubmitPackageStart("", 1, new byte[] { 1 }, FileHashAlg.MD5));
            AssertArgument(23514005, "fileCheckSum", () => c.AsyncSubmitPackageStart("sip", 1, new byte[0], FileHashAlg.MD5));
            AssertArgument(23514032, "idSIPVersion", () => c.AsyncSubmitPackageEnd(null));
            AssertArgument(23514028, "idSIPVersion", () => c.getPackageStatus(""));
            AssertArgument(23514009, "idSipVersionsArray", () => c.requestDIP(new PackageID[0]));
            AssertArgument(23514013, "idDip", () => c.getDIPStatus(""));
            AssertArgument(23514012, "idDip", () => c.getDIPContent(null));
            AssertArgument(23514027, "contentXML", () => c.uploadNomenclature(DateTime.Now, empty));
            AssertArgument(23514033, "contentXML", () => c.uploadExternalNomenclature(null));
            AssertArgument(23514030, "contentXML", () => c.updateNomenclature(DateTime.Now, empty));
            AssertArgument(23514037, "name", () => c.setupUser("", "Novák", "e", "jn", "h", GDesaPwdHashAlgsTypeEnum.MD5));
            AssertArgument(23514038, "surname", () => c.setupUser("Jan", null, "e", "jn", "h", GDesaPwdHashAlgsTypeEnum.MD5));
            AssertArgument(23514039, "email", () => c.setupUser("Jan", "Novák", null, "jn", "h", GDesaPwdHashAlgsTypeEnum.MD5));
            AssertArgument(23514040, "login", () => c.setupUser("Jan", "Novák", "e", "", "h", GDesaPwdHashAlgsTypeEnum.MD5));
            AssertArgument(23514041, "passwordHash", () => c.setupUser("Jan", "Novák", "e", "jn", "", GDesaPwdHashAlgsTypeEnum.MD5));
            AssertArgument(23514043, "login", () => c.deleteUser(""));
            AssertArgument(23514046, "login", () => c.setUserRoles("", new Role[0]));
            AssertArgument(23514047, "roles", () => c.setUserRoles("jn", null));
            AssertArgument(23514049, "login", () => c.setUserLocations(null, new Location[0]));
            AssertArgument(23514050, "locations", () => c.setUserLocations("jn", null));
        }

        private static void AssertUnknownState(int excCode, int resCode, Action call)
        {
            GException e = Assert.Throws<GException>(call);
            AssertCodes(excCode, resCode, e);
            Assert.Contains("XX_UNKNOWN", e.Message);
        }

        [Fact]
        public void StateMappings_IgnoreCaseAndRejectUnknownStates()
        {
            GDesaConnector c = Nowhere;
            // Every enum member name, lowercased, maps back to that member, so matching ignores
            // case.
            foreach (GSipStatusEnum s in Enum.GetValues(typeof(GSipStatusEnum)))
                Assert.Equal(s, c.VratEnumProPackageStateCode(s.ToString().ToLower()));
            foreach (GDipStatusEnum s in Enum.GetValues(typeof(GDipStatusEnum)))
                Assert.Equal(s, c.VratEnumProDipState(s.ToString().ToLower()));
            foreach (GRDStateEnum s in Enum.GetValues(typeof(GRDStateEnum)))
                Assert.Equal(s, c.VratEnumProRDState(s.ToString().ToLower()));
            foreach (GRDProcStateEnum s in Enum.GetValues(typeof(GRDProcStateEnum)))
                Assert.Equal(s, c.VratEnumProRDProcState(s.ToString().ToLower()));

            // An unknown name throws a GException that quotes it, with its own code pair for each
            // mapping.
            AssertUnknownState(23514025, 23514011, () => c.VratEnumProPackageStateCode("XX_UNKNOWN"));
            AssertUnknownState(23514010, 23514004, () => c.VratEnumProDipState("XX_UNKNOWN"));
            AssertUnknownState(23514014, 23514005, () => c.VratEnumProRDState("XX_UNKNOWN"));
            AssertUnknownState(23514015, 23514006, () => c.VratEnumProRDProcState("XX_UNKNOWN"));

            // Matching ignores case here too, and AI_ACC_OK is not an error state.
            Assert.True(c.JeStavSipChybny("ai_infected"));
            Assert.True(c.JeStavSipChybny("AI_ERROR"));
            Assert.False(c.JeStavSipChybny("AI_ACC_OK"));
        }

        [Fact]
        public void CallToNoService_FailsAsCommunicationErrorNamingMethodAndStep()
        {
            // ExcCode 23514020 marks the communication failure. The message names the method in
            // brackets and carries "(stopa: invoke)".
            GException e = Assert.Throws<GException>(() => Nowhere.getPackageStatus("SIP1"));
            AssertCodes(23514020, 23514009, e);
            Assert.Contains("[getPackageStatus]", e.Message);
            Assert.Contains("(stopa: invoke)", e.Message);
        }

        [Fact]
        public void CreateAuthHeader_PutsBasicAuthorizationIntoTheFirstRequestOnlyWhenOn()
        {
            // Each flag value gets a fresh listener and connector, so nothing from the first pass
            // reaches the second.
            foreach (bool on in new[] { true, false })
            {
                int port = FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                GDesaConnector c = Connect("http://127.0.0.1:" + port + "/", "secret");
                c.CreateAuthHeader = on;
                // GetContext blocks this thread until the request arrives, so the call runs on a
                // Task. The 500 reply makes the call throw, which the Task expects.
                Task call = Task.Run(() => Assert.Throws<GException>(() => c.getUsers()));

                HttpListenerContext ctx = listener.GetContext();
                string authorization = ctx.Request.Headers["Authorization"];
                ctx.Response.StatusCode = 500;
                ctx.Response.Close();
                call.Wait();
                listener.Stop();
                // With the flag on, the first request already carries this exact header. With it
                // off, the request carries none, and the 500 reply offers no challenge to answer.
                Assert.Equal(on ? "Basic ZGVzYTpzZWNyZXQ=" : null, authorization);
            }
        }

        private static void Openssl(string arguments)
        {
            // Standard error is read to its end before WaitForExit, so a full pipe cannot stall
            // openssl. A nonzero exit fails the test, and openssl must be found on the PATH.
            using (Process p = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void ClientCert_IsPresentedToTheService()
        {
            // a self-signed certificate with its key, made by openssl, serves both ends
            string path = Path.GetTempFileName();
            // The key and certificate go beside the temp file. The next command overwrites that
            // file with a PKCS#12 bundle protected by "certpwd", using the SHA1 and 3DES
            // algorithms named there.
            Openssl("req -x509 -newkey rsa:2048 -nodes -subj /CN=desa-client -days 2 -keyout " + path + ".key -out " + path + ".crt");
            Openssl("pkcs12 -export -in " + path + ".crt -inkey " + path + ".key -out " + path
                + " -passout pass:certpwd -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            X509Certificate2 cert = new X509Certificate2(path, "certpwd");

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            // One URL serves all three services, and clientCert gets the bundle path and its
            // password.
            GDesaConnector c = new GDesaConnector(url, url, url, GDesaAuthTypeEnum.clientCert, "desa", path, "certpwd", 7);
            // The server's certificate is self-signed, so validation is switched off. This setting
            // is process-wide and is cleared after the call.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            Task call = Task.Run(() => Assert.Throws<GException>(() => c.getUsers()));

            string presented;
            // Exactly one connection is taken. The handshake demands a client certificate over TLS
            // 1.2, accepts any certificate, skips revocation, and keeps the presented
            // certificate's hash, or null if none came.
            using (TcpClient client = listener.AcceptTcpClient())
            using (SslStream ssl = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true))
            {
                ssl.AuthenticateAsServer(cert, true, SslProtocols.Tls12, false);
                presented = ssl.RemoteCertificate?.GetCertHashString();
            }
            // Disposing the stream closed the connection without an HTTP reply, so the call has
            // thrown. The callback and the three files are cleaned up before the hashes are
            // compared.
            call.Wait();
            listener.Stop();
            ServicePointManager.ServerCertificateValidationCallback = null;
            foreach (string file in new[] { path, path + ".key", path + ".crt" })
                File.Delete(file);
            Assert.Equal(cert.GetCertHashString(), presented);
        }
    }
}

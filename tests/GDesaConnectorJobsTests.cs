/*
 * Runs each job of GDesaConnector against one DesaStub shared by the whole class. Submit supplies
 * the package ids that the status, change, DIP and RD tests query. The nomenclature tests feed XML
 * through Xml, and the user tests create, list and delete accounts. The last test switches on
 * CreateAuthHeader and tries a wrong password. Every test talks to the same stub, so queries are
 * narrowed by a timestamp taken first or by ids the test itself created.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Telvovio.Desa.Server.DEAAdminWebReference;
using Telvovio.Desa.Server.SipOutputWebReference;
using Telvovio.Desa.Server.SipSubmissionWebReference;
using Telvovio.Desa.Stub;
using Telvovio.General;
using Xunit;

namespace Telvovio.Desa.Server.Tests
{
    /// <summary>
    /// Every job of GDesaConnector against the stand-in of the DESA services.
    /// </summary>
    public class GDesaConnectorJobsTests
    {
        /// <summary>
        /// Static, so one stub serves every test in the class.
        /// </summary>
        private static readonly DesaStub Stub = new DesaStub(GDesaConnectorTests.FreePort(), "desa", "secret");

        /// <summary>
        /// The connector is per instance, and xUnit makes a new instance for each test, so the
        /// CreateAuthHeader switch in the last test stays in that test.
        /// </summary>
        private readonly GDesaConnector c = GDesaConnectorTests.Connect(Stub.BaseUrl, "secret");

        /// <summary>
        /// Starts and finishes an async submission of a three-byte SHA256 checksum and demands
        /// "OK". The returned id keys the later status, change and DIP queries.
        /// </summary>
        private string Submit(string producerSipId)
        {
            string id = c.AsyncSubmitPackageStart(producerSipId, 3, new byte[] { 1, 2, 3 }, FileHashAlg.SHA256);
            Assert.Equal("OK", c.AsyncSubmitPackageEnd(id));
            return id;
        }

        /// <summary>
        /// Each call gets a new stream at position zero, so no nomenclature call receives one that
        /// was already read.
        /// </summary>
        private static Stream Xml(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void SubmitPackage_ThenStatusAndChanges()
        {
            // Taken before the submit, so the change query from here must list the package, while
            // one from a minute ahead must not.
            DateTime since = DateTime.Now;
            string id = Submit("sip-a");

            GSipInfoStruct s = c.getPackageStatus(id);
            Assert.Equal("sip-a", s.producerSipId);
            Assert.Equal(GSipStatusEnum.AI_RECEIVED, c.VratEnumProPackageStateCode(s.packageStateCode));
            Assert.Contains(c.getPackageChanges(since), p => p.idSIPVersion == id && p.packageStateCode == "AI_RECEIVED");
            Assert.DoesNotContain(c.getPackageChanges(DateTime.Now.AddMinutes(1)), p => p.idSIPVersion == id);

            // An id that was never issued fails both calls with distinct ResCodes. 23514009 is
            // also what getPackageStatus gives in GDesaConnectorTests when no service answers.
            GException e = Assert.Throws<GException>(() => c.AsyncSubmitPackageEnd("SIP-none"));
            Assert.Equal(23514010, e.ResCode);
            Assert.Contains("SIP-none", e.Message);
            e = Assert.Throws<GException>(() => c.getPackageStatus("SIP-none"));
            Assert.Equal(23514009, e.ResCode);
        }

        [Fact]
        public void RequestDip_StatusContentAndRDProcessPackages()
        {
            DateTime since = DateTime.Now;
            PackageID[] packages = { new PackageID { idSIPVersion = Submit("sip-b") }, new PackageID { idSIPVersion = Submit("sip-c") } };

            // Without the flag, the DIP is answered as DIP_CREATED and a later status reads
            // DIP_READY. With true, the status reads DIP_SENT.
            GDipInfoStruct ready = c.requestDIP(packages);
            Assert.Equal(GDipStatusEnum.DIP_CREATED, c.VratEnumProDipState(ready.DIPState));
            Assert.Equal(GDipStatusEnum.DIP_READY, c.VratEnumProDipState(c.getDIPStatus(ready.idDIP)));
            GDipInfoStruct sent = c.requestDIP(packages, true);
            Assert.Equal(GDipStatusEnum.DIP_SENT, c.VratEnumProDipState(c.getDIPStatus(sent.idDIP)));

            // The content XML lists each requested package with the checksum text the stub reports
            // for the bytes Submit sent.
            string content = new StreamReader(c.getDIPContent(ready.idDIP)).ReadToEnd();
            Assert.Contains("idSIPVersion=\"" + packages[0].idSIPVersion + "\"", content);
            Assert.Contains("idSIPVersion=\"" + packages[1].idSIPVersion + "\"", content);
            Assert.Contains("fileCheckSum=\"AQID\"", content);

            RDPackage[] rd = c.getRDProcessPackages(since);
            // Sorting both sides makes the check ignore list order, and since restricts it to this
            // test's two packages.
            Assert.Equal(packages.Select(p => p.idSIPVersion).OrderBy(i => i), rd.Select(p => p.idSIPVersion).OrderBy(i => i));
            Assert.All(rd, p => Assert.Equal(GRDStateEnum.RD_ARCHIVE, c.VratEnumProRDState(p.rdState)));
            Assert.All(rd, p => Assert.Equal(GRDProcStateEnum.RDP_SELECT, c.VratEnumProRDProcState(p.rdProcState)));
        }

        [Fact]
        public void Nomenclatures_ReturnProblemsOrThrowThemFromTheXVariants()
        {
            DateTime from = new DateTime(2026, 1, 1);
            const string good = "<nomenklatura><polozka kod=\"A1\"/></nomenklatura>";
            const string bad = "<nomenklatura><polozka>";

            // Well-formed XML yields no problems. An end a year after the start passes, while one
            // a day before yields a single problem instead of an exception.
            Assert.Empty(c.uploadNomenclature(from, Xml(good)));
            Assert.Empty(c.uploadNomenclature(from, from.AddYears(1), Xml(good)));
            Assert.Single(c.uploadNomenclature(from, from.AddDays(-1), Xml(good)));
            Assert.Empty(c.updateNomenclature(from, Xml(good)));
            Assert.Empty(c.uploadExternalNomenclature(Xml(good)));
            c.uploadNomenclatureX(from, Xml(good));

            // The plain calls return problems for the unclosed XML. The X variants throw
            // GNonFatalException, each with its own ResCode, and the message holds the text the
            // plain call returned behind the prefix checked last.
            ImportProblemStatus problem = Assert.Single(c.updateNomenclature(from, Xml(bad)));
            Assert.Equal("ERROR", problem.csType);
            Assert.Single(c.uploadExternalNomenclature(Xml(bad)));
            Assert.Equal(23514017, Assert.Throws<GNonFatalException>(() => c.uploadNomenclatureX(from, Xml(bad))).ResCode);
            Assert.Equal(23514016, Assert.Throws<GNonFatalException>(() => c.uploadExternalNomenclatureX(Xml(bad))).ResCode);
            GNonFatalException e = Assert.Throws<GNonFatalException>(() => c.updateNomenclatureX(from, Xml(bad)));
            Assert.Equal(23514015, e.ResCode);
            Assert.Contains("1 z 1 - [typ: ERROR] " + problem.text, e.Message);
        }

        [Fact]
        public void Users_SetupRolesLocationsListAndDelete()
        {
            // The overload with the boolean sets isSuperAdmin and accepts an empty email. The
            // six-argument overload leaves isSuperAdmin false.
            c.setupUser("Jan", "Novák", "jan@example.org", "jnovak", "aGFzaA==", GDesaPwdHashAlgsTypeEnum.SHA1);
            c.setupUser("Eva", "Malá", "", true, "emala", "aGFzaA==", GDesaPwdHashAlgsTypeEnum.SHA512);
            c.setUserRoles("jnovak", new[] { new Role { code = "ARCHIVAR" }, new Role { code = "SPISOVNA" } });
            c.setUserLocations("jnovak", new[] { new Location { code = "PRAHA" }, new Location { code = "BRNO" } });

            User[] users = c.getUsers();
            User jan = users.Single(u => u.login == "jnovak");
            Assert.Equal("Novák", jan.surname);
            Assert.False(jan.isSuperAdmin);
            // Roles and locations come back in the order they were set.
            Assert.Equal(new[] { "ARCHIVAR", "SPISOVNA" }, jan.roles.Select(r => r.code));
            Assert.Equal(new[] { "PRAHA", "BRNO" }, jan.locations.Select(l => l.code));
            Assert.True(users.Single(u => u.login == "emala").isSuperAdmin);

            c.deleteUser("emala");
            Assert.DoesNotContain(c.getUsers(), u => u.login == "emala");
            // Deleting a login that is already gone fails with 23514013 and the method name in
            // brackets.
            GException e = Assert.Throws<GException>(() => c.deleteUser("emala"));
            Assert.Equal(23514013, e.ResCode);
            Assert.Contains("[deleteUser]", e.Message);
        }

        [Fact]
        public void Authorization_HeaderOnOrOffReachesServiceAndWrongPasswordFails()
        {
            Assert.NotNull(c.getUsers());
            c.CreateAuthHeader = true;
            Assert.NotNull(c.getUsers());

            // A separate connector with the wrong password and the header on fails with 23514009.
            GDesaConnector wrong = GDesaConnectorTests.Connect(Stub.BaseUrl, "wrong");
            wrong.CreateAuthHeader = true;
            Assert.Equal(23514009, Assert.Throws<GException>(() => wrong.getUsers()).ResCode);
        }
    }
}

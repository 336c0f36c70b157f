/*
 * Wraps three DESA SOAP services (SIP submission, SIP and DIP output, DEA administration) and
 * stamps every request with the DESA user login and producer ID fixed at construction. Each public
 * call builds a fresh proxy through a private factory. The factory records a connection trace,
 * applies the authentication chosen in the constructor and the current CreateAuthHeader flag, and
 * sets the matching URL. Calls write their stage into one shared trace field, so any failure other
 * than a GException is rethrown as a GException carrying the message, method name and last stage
 * reached. Helpers map status strings to enums and turn nomenclature import problems into a
 * GNonFatalException.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Telvovio.General;

namespace Telvovio.Desa.Server
{
    /// <summary>
    /// One instance holds the settings for all three services. Its only state that changes after
    /// construction is the trace field and the CreateAuthHeader flag. Every call writes the trace,
    /// so concurrent calls on the same instance overwrite each other's stage text.
    /// </summary>
    public class GDesaConnector : IGObject
    {
        /// <summary>
        /// The three service URLs are stored exactly as passed, with no check here. Each URL is
        /// read only by its own proxy factory and by DoConnectTrace when it builds the connect
        /// string.
        /// </summary>
        private string m_sSipSubmissionServiceUrl = "";
        private string m_sSipOutputServiceUrl = "";
        private string m_sDEAAdminServiceUrl = "";
        /// <summary>
        /// Sent as userLogin in every request. The constructor reads its Length before storing it,
        /// so after construction it is never null or empty.
        /// </summary>
        private string m_sDesaUserLogin = "";
        /// <summary>
        /// Filled only when the authentication type is neither windows nor clientCert; otherwise
        /// both stay empty. Every proxy factory still builds a NetworkCredential from them,
        /// whatever the type.
        /// </summary>
        private string m_sAuthLogin = "";
        private string m_sAuthPwd = "";
        /// <summary>
        /// Filled only for clientCert. The factories load the certificate file from this path with
        /// this password each time a proxy is created, not once at construction.
        /// </summary>
        private string m_sCertPath = "";
        private string m_sCertPwd = "";
        private int m_nProducerID = -1; //vse -1 = bez producer ID, 0..n nastaveno podle producer ID
        /// <summary>
        /// Fixed in the constructor and not exposed by any property. Each factory reads it to
        /// decide whether to switch on default credentials or attach a client certificate.
        /// </summary>
        private GDesaAuthTypeEnum m_TypAuth;

        /// <summary>
        /// The only setting that can change after construction. Each factory copies it into the
        /// proxy when the proxy is built, so a change takes effect from the next service call on.
        /// </summary>
        private bool m_bCreateAuthHeader = false;

        //trasovaci info pro diagnostiku
        private string m_sTrace = "init";

        //propertisy
        public string SipSubmissionServiceUrl { get { return m_sSipSubmissionServiceUrl; } }
        public string SipOutputServiceUrl { get { return m_sSipOutputServiceUrl; } }
        public string DEAAdminServiceUrl { get { return m_sDEAAdminServiceUrl; } }
        public string DesaUserLogin { get { return m_sDesaUserLogin; } }
        public string AuthLogin { get { return m_sAuthLogin; } }
        public string AuthPwd { get { return m_sAuthPwd; } }
        public string CertPath { get { return m_sCertPath; } }
        public string CertPwd { get { return m_sCertPwd; } }
        /// <summary>
        /// Copied into the Item field of every request the class sends, together with DesaUserLogin
        /// as userLogin.
        /// </summary>
        public int ProducerID { get { return m_nProducerID; } }
        /// <summary>
        /// The only public setter in the class. Toggling it between calls changes whether the next
        /// proxies get the header flag, without rebuilding the connector.
        /// </summary>
        public bool CreateAuthHeader { get { return m_bCreateAuthHeader; } set { m_bCreateAuthHeader = value; } }

        /// <summary>
        /// INIT s autorizaci pomocí zadaného/zadaných jména/jmen a hesla/hesel:
        /// </summary>
        /// <param name="sipSubmissionServiceUrl">URL SIP Submission služby</param>
        /// <param name="sipOutputServiceUrl">URL SIP Output služby</param>
        /// <param name="deaAdminServiceUrl">URL DEA Admin služby</param>
        /// <param name="desaUserLogin">DESA user login</param>
        /// <param name="typAuth">typ autorizace, bud úplně chybí nebo [Basic | Certificate]
        /// tzn. buď autorizace není []
        /// nebo login (desa web service) + heslo (desa web service)
        /// nebo typ certifikat + cesta k certifikatu + privátní klíč k převzetí klíče
        /// </param>
        /// <param name="loginOrCertPath">login (desa web service) nebo cesta k certifikátu pro HTTPS</param>
        /// <param name="pwdOrCertPwd">heslo (desa web service) nebo privátní klíč k převzetí certifikátu pro HTTPS</param>
        /// <param name="producerID"></param>
        public GDesaConnector(string sipSubmissionServiceUrl, string sipOutputServiceUrl, string deaAdminServiceUrl
            , GDesaAuthTypeEnum typAuth, string desaUserLogin, string loginOrCertPath, string pwdOrCertPwd, int producerID)
        {

            // The URLs are stored before any check is made. The user login is tested with Length,
            // so a null login throws NullReferenceException instead of the GException raised for
            // an empty one.
            this.m_sSipSubmissionServiceUrl = sipSubmissionServiceUrl;
            this.m_sSipOutputServiceUrl = sipOutputServiceUrl;
            this.m_sDEAAdminServiceUrl = deaAdminServiceUrl;
            if (desaUserLogin.Length == 0)
            {
                throw new GException(23514007, 23514002); //Nezadány DESA user login    
            }
            this.m_sDesaUserLogin = desaUserLogin;

            this.m_TypAuth = typAuth;
            this.m_nProducerID = producerID;
            // Every type other than windows needs a non-empty login or certificate path, but the
            // password is never checked and may be empty. For windows, loginOrCertPath and
            // pwdOrCertPwd are not read at all, so they may even be null.
            if (typAuth != GDesaAuthTypeEnum.windows)
            {
                if (typAuth == GDesaAuthTypeEnum.clientCert)
                {
                    // A null path throws NullReferenceException here, while an empty one raises
                    // the GException below. The file is not opened yet, so a wrong path or
                    // password only fails later, when the first proxy is built.
                    if (loginOrCertPath.Length == 0)
                    {
                        throw new GException(23514017, 23514008); //Nezadán certifik.serv. klíč    
                    }
                    this.m_sCertPath = loginOrCertPath;
                    this.m_sCertPwd = pwdOrCertPwd;
                }
                else
                {
                    //ostatni druhy - login/pwd
                    if (loginOrCertPath.Length == 0)
                    {
                        throw new GException(23514016, 23514007); //nezadáno prihl. j. k WSDL    
                    }
                    // Every enum value other than windows and clientCert lands here and is treated
                    // as login and password authentication. The login must be non-empty, but the
                    // password is accepted as given.
                    this.m_sAuthLogin = loginOrCertPath;
                    this.m_sAuthPwd = pwdOrCertPwd;
                }
            }
        }

        #region Submission Interface Service
        /// <summary>
        /// comm: 2. uploadAsyncStart
        /// </summary>
        /// <param name="producerSipId"></param>
        /// <param name="fileSize"></param>
        /// <param name="fileCRC"></param>
        /// <param name="fileHashAlg"></param>
        /// <returns></returns>
        public string AsyncSubmitPackageStart(string producerSipId, int fileSize, byte[] fileCRC, SipSubmissionWebReference.FileHashAlg fileHashAlg)
        {
            // Both argument checks run before the try, so their exceptions reach the caller
            // directly and are not wrapped. fileSize is not checked and is sent as given,
            // including zero or negative values.
            if (producerSipId == null || producerSipId.Length == 0)
            {
                throw new GArgumentNullException(23514003, "producerSipId"); //hodnota nesmí být prázdná nebo null            
            }
            if (fileCRC == null || fileCRC.Length == 0)
            {
                throw new GArgumentNullException(23514005, "fileCheckSum"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                // Building the proxy sets the trace to the connect string. If loading a client
                // certificate fails, the wrapper below therefore reports that connect stage.
                SipSubmissionWebReference.SIPSubmissionService sss = this.GetSIPSubmissionServiceReference();

                this.m_sTrace = "CONVERT";
                // The checksum bytes travel as Base64 text. For example, the three bytes 0x01,
                // 0x02, 0x03 become AQID.
                string fcs = Convert.ToBase64String(fileCRC);

                this.m_sTrace = "REQ";
                SipSubmissionWebReference.AsyncSubmitPackageStartRequest req = new Telvovio.Desa.Server.SipSubmissionWebReference.AsyncSubmitPackageStartRequest();

                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.producerSIPID = producerSipId;
                req.fileSize = fileSize;
                req.fileCheckSum = fcs;
                // The Specified flag is set on every call, so the hash algorithm is always marked
                // as present in the request, whichever enum value is passed.
                req.fileHashAlgSpecified = true;
                req.fileHashAlg = fileHashAlg;

                this.m_sTrace = "invoke";
                SipSubmissionWebReference.AsyncSubmitPackageStartResponse resp = sss.asyncSubmitPackageStart(req);
                // The returned id is the value that AsyncSubmitPackageEnd and getPackageStatus
                // expect. A null or empty id counts as a failure and is thrown as a GException,
                // which the first catch passes on unwrapped.
                if (resp.idSIPVersion == null || resp.idSIPVersion.Length == 0)
                {
                    throw new GException(23514031, 23514012); //idSIPVersion je prázdné nebo null        
                }
                else
                {
                    return resp.idSIPVersion;
                }
            }
            catch (GException)
            {
                // GExceptions raised in this method or by DoConnectTrace are rethrown unchanged.
                // Only foreign exceptions, such as SOAP, network or certificate errors, get the
                // communication wrapper below.
                throw;
            }
            catch (Exception ex)
            {
                // The wrapper carries only ex.Message, the method name and the trace stage. The
                // original exception object is not among the arguments passed to it.
                throw new GException(23514018, 23514009, ex.Message, "AsyncSubmitPackageStart", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// comm: 3. uploadAsyncEnd
        /// </summary>
        /// <param name="idSIPVersion"></param>
        /// <returns>OK or Error code </returns>
        public string AsyncSubmitPackageEnd(string idSIPVersion)
        {
            // Takes the id returned by AsyncSubmitPackageStart. The check runs before the try, so
            // a null or empty id raises its exception unwrapped.
            if (idSIPVersion == null || idSIPVersion.Length == 0)
            {
                throw new GArgumentNullException(23514032, "idSIPVersion"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                SipSubmissionWebReference.SIPSubmissionService sss = this.GetSIPSubmissionServiceReference();


                this.m_sTrace = "REQ";
                SipSubmissionWebReference.AsyncSubmitPackageEndRequest req = new Telvovio.Desa.Server.SipSubmissionWebReference.AsyncSubmitPackageEndRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.idSIPVersion = idSIPVersion;

                this.m_sTrace = "invoke";
                SipSubmissionWebReference.AsyncSubmitPackageEndResponse resp = sss.asyncSubmitPackageEnd(req);

                string retCode = resp.retCode;
                // The comparison ignores case, so ok or Ok pass and are returned exactly as
                // received. Any other text is thrown with the code as its argument. A null retCode
                // throws NullReferenceException, which the general catch turns into a
                // communication GException.
                if (retCode.ToUpper() != "OK")
                {
                    throw new GException(23514001, 23514010, retCode); //Chyba funkce [{0}]    
                }

                // Callers therefore only ever receive a value equal to OK apart from case; every
                // other outcome reaches them as an exception.
                return retCode;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514004, 23514009, ex.Message, "AsyncSubmitPackageEnd", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }
        #endregion

        /// <summary>
        /// Poll: Request SIP status
        /// </summary>
        /// <param name="idSIPVersion"></param>
        /// <returns></returns>
        public GSipInfoStruct getPackageStatus(string idSIPVersion)
        {
            // Checked before the try, like the other id arguments, so an empty or null id is
            // reported directly.
            if (idSIPVersion == null || idSIPVersion.Length == 0)
            {
                throw new GArgumentNullException(23514028, "idSIPVersion"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                SipSubmissionWebReference.SIPSubmissionService sss = this.GetSIPSubmissionServiceReference();

                this.m_sTrace = "REQ";
                SipSubmissionWebReference.GetPackageStatusRequest req = new Telvovio.Desa.Server.SipSubmissionWebReference.GetPackageStatusRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.idSIPVersion = idSIPVersion;

                this.m_sTrace = "invoke";
                SipSubmissionWebReference.GetPackageStatusResponse resp = sss.getPackageStatus(req);

                // Only the producer SIP id, state code and state text are copied. The state code
                // stays a string that VratEnumProPackageStateCode or JeStavSipChybny can
                // interpret; no state is treated as an error here.
                GSipInfoStruct s = new GSipInfoStruct();
                s.producerSipId = resp.producerSIPID;
                s.packageStateCode = resp.packageStateCode;
                s.packageStateText = resp.packageStateText;

                return s;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514020, 23514009, ex.Message, "getPackageStatus", this.m_sTrace);
            }
        }

        /// <summary>
        /// Function checks if SIP status identifies that erroneous processing happened.
        /// </summary>
        /// <param name="statusCode">DESA material status code from SIP processing status</param>
        /// <returns></returns>
        public bool JeStavSipChybny(string statusCode)
        {
            // Matches case-insensitively against five failure codes: AI_INFECTED, AI_QA_ERR,
            // AI_REJECT, AI_INVALID and AI_ERROR. Any other string, including an unknown one,
            // returns false, so ai_reject gives true and AI_EDIT gives false. A null code throws
            // NullReferenceException from ToUpper.
            if ((statusCode.ToUpper() == "AI_INFECTED") || (statusCode.ToUpper() == "AI_QA_ERR") || (statusCode.ToUpper() == "AI_REJECT")
                 || (statusCode.ToUpper() == "AI_INVALID") || (statusCode.ToUpper() == "AI_ERROR"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Function converts the SIP package state code to its enum value.
        /// </summary>
        /// <param name="packageStateCode">DESA material status code from SIP processing status</param>
        /// <returns></returns>
        public GSipStatusEnum VratEnumProPackageStateCode(string packageStateCode)
        {
            // Uppercases the input and compares it with each of fifteen known codes in turn, so
            // ai_form_ok maps to AI_FORM_OK. An unknown code throws a GException with the code as
            // its argument, whereas JeStavSipChybny returns false for it. A null code throws
            // NullReferenceException.
            if (packageStateCode.ToUpper() == "AI_RECEIVED")
                return GSipStatusEnum.AI_RECEIVED;
            else if (packageStateCode.ToUpper() == "AI_AV_INP_OK")
                return GSipStatusEnum.AI_AV_INP_OK;
            else if (packageStateCode.ToUpper() == "AI_FORM_OK")
                return GSipStatusEnum.AI_FORM_OK;
            else if (packageStateCode.ToUpper() == "AI_INFECTED")
                return GSipStatusEnum.AI_INFECTED;
            else if (packageStateCode.ToUpper() == "AI_QA_ERR")
                return GSipStatusEnum.AI_QA_ERR;
            else if (packageStateCode.ToUpper() == "AI_IC_OK")
                return GSipStatusEnum.AI_IC_OK;
            else if (packageStateCode.ToUpper() == "AI_EDIT")
                return GSipStatusEnum.AI_EDIT;
            else if (packageStateCode.ToUpper() == "AI_REJECT")
                return GSipStatusEnum.AI_REJECT;
            else if (packageStateCode.ToUpper() == "AI_INVALID")
                return GSipStatusEnum.AI_INVALID;
            else if (packageStateCode.ToUpper() == "AI_DM_OK")
                return GSipStatusEnum.AI_DM_OK;
            else if (packageStateCode.ToUpper() == "AI_AS_REP")
                return GSipStatusEnum.AI_AS_REP;
            else if (packageStateCode.ToUpper() == "AI_AS_OK")
                return GSipStatusEnum.AI_AS_OK;
            else if (packageStateCode.ToUpper() == "AI_ACC_REP")
                return GSipStatusEnum.AI_ACC_REP;
            else if (packageStateCode.ToUpper() == "AI_ACC_OK")
                return GSipStatusEnum.AI_ACC_OK;
            else if (packageStateCode.ToUpper() == "AI_ERROR")
                return GSipStatusEnum.AI_ERROR;
            else
                throw new GException(23514025, 23514011, packageStateCode); //Neznámý stav SIP balíčku v DESA [{0}]
        }

        /// <summary>
        /// Poll: Request SIP change since last request
        /// </summary>
        /// <param name="startByTime"></param>
        /// <returns></returns>
        public SipSubmissionWebReference.PackageChanges[] getPackageChanges(System.DateTime startByTime)
        {

            // There is no argument check, and DateTime cannot be null, so startByTime is sent as
            // given. The change list comes back unchanged, with no mapping or status check, so
            // interpreting each entry is left to the caller.
            try
            {
                SipSubmissionWebReference.SIPSubmissionService sss = this.GetSIPSubmissionServiceReference();

                this.m_sTrace = "REQ";
                SipSubmissionWebReference.GetPackageChangesRequest req = new Telvovio.Desa.Server.SipSubmissionWebReference.GetPackageChangesRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.startByTime = startByTime;

                this.m_sTrace = "invoke";
                SipSubmissionWebReference.GetPackageChangesResponse resp = sss.getPackageChanges(req);

                return resp.changeList;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514021, 23514009, ex.Message, "getPackageChanges", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        #region Output Interface Service
        /// <summary>
        /// Request DIP creation out of existing SIPs
        /// </summary>
        /// <param name="idSipVersionsArray"></param>
        /// <returns></returns>
        public GDipInfoStruct requestDIP(SipOutputWebReference.PackageID[] idSipVersionsArray)
        {
            // Shorthand that passes false, so no e-mail delivery is requested.
            return this.requestDIP(idSipVersionsArray, false);
        }
        /// <summary>
        /// Request DIP creation out of existing SIPs
        /// </summary>
        /// <param name="idSipVersionsArray"></param>
        /// <param name="sendByEMail"></param>
        /// <returns></returns>
        public GDipInfoStruct requestDIP(SipOutputWebReference.PackageID[] idSipVersionsArray, bool sendByEMail)
        {
            // Only a null or empty array is refused. The entries themselves are not checked, so
            // null elements are sent to the service as they are.
            if (idSipVersionsArray == null || idSipVersionsArray.Length == 0)
            {
                throw new GArgumentNullException(23514009, "idSipVersionsArray (prázdné)");
            }

            try
            {
                SipOutputWebReference.SIPOutputInterfaceService soi = this.GetSIPOutputInterfaceServiceReference();

                this.m_sTrace = "REQ";
                SipOutputWebReference.RequestDIPRequest req = new Telvovio.Desa.Server.SipOutputWebReference.RequestDIPRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.packageList = idSipVersionsArray;
                // The Specified flag follows the value, so sendByEmail is marked as present only
                // when it is true. When it is false, both fields stay false.
                req.sendByEmailSpecified = sendByEMail;
                req.sendByEmail = sendByEMail;

                this.m_sTrace = "invoke";
                SipOutputWebReference.RequestDIPResponse resp = soi.requestDIP(req);

                // Returns the new DIP id and the state string from the response. The state is not
                // validated here; VratEnumProDipState converts it.
                GDipInfoStruct s = new GDipInfoStruct();
                s.idDIP = resp.idDIP;
                s.DIPState = resp.DIPState;

                return s;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514022, 23514009, ex.Message, "requestDIP", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Request DIP status
        /// </summary>
        /// <param name="idDip"></param>
        /// <returns></returns>
        public string getDIPStatus(string idDip)
        {
            // The check runs before the try, so an empty or null id raises its exception
            // unwrapped.
            if (idDip == null || idDip.Length == 0)
            {
                throw new GArgumentNullException(23514013, "idDip"); //hodnota nesmí být prázdná nebo null     
            }

            try
            {
                SipOutputWebReference.SIPOutputInterfaceService soi = this.GetSIPOutputInterfaceServiceReference();

                this.m_sTrace = "REQ";
                SipOutputWebReference.GetDIPStatusRequest req = new Telvovio.Desa.Server.SipOutputWebReference.GetDIPStatusRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.idDIP = idDip;

                this.m_sTrace = "invoke";
                SipOutputWebReference.GetDIPStatusResponse resp = soi.getDIPStatus(req);

                // Returns the raw state string; pass it to VratEnumProDipState to get an enum.
                return resp.DIPState;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514023, 23514009, ex.Message, "getDIPStatus", this.m_sTrace);
            }
        }

        /// <summary>
        /// Maps the five DIP states case-insensitively, for example dip_sent to DIP_SENT. Any other
        /// string throws a GException with the state as its argument, and null throws
        /// NullReferenceException.
        /// </summary>
        public GDipStatusEnum VratEnumProDipState(string dipState)
        {
            if (dipState.ToUpper() == "DIP_READY")
                return GDipStatusEnum.DIP_READY;
            else if (dipState.ToUpper() == "DIP_CONFIRM")
                return GDipStatusEnum.DIP_CONFIRM;
            else if (dipState.ToUpper() == "DIP_CREATED")
                return GDipStatusEnum.DIP_CREATED;
            else if (dipState.ToUpper() == "DIP_REJECT")
                return GDipStatusEnum.DIP_REJECT;
            else if (dipState.ToUpper() == "DIP_SENT")
                return GDipStatusEnum.DIP_SENT;
            else
                throw new GException(23514010, 23514004, dipState);
        }

        /// <summary>
        /// Vrací stream obsahu DIPu. Každé volání této metody vrací nový stream s počátkem na začátku.
        /// </summary>
        /// <param name="idDip"></param>
        /// <returns></returns>
        public Stream getDIPContent(string idDip)
        {
            if (idDip == null || idDip.Length == 0)
            {
                throw new GArgumentNullException(23514012, "idDip"); //hodnota nesmí být prázdná nebo null     
            }
            try
            {
                SipOutputWebReference.SIPOutputInterfaceService soi = this.GetSIPOutputInterfaceServiceReference();

                this.m_sTrace = "REQ";
                SipOutputWebReference.GetDIPContentRequest req = new Telvovio.Desa.Server.SipOutputWebReference.GetDIPContentRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.idDIP = idDip;

                this.m_sTrace = "invoke";
                SipOutputWebReference.GetDIPContentResponse resp = soi.getDIPContent(req);

                // The stream wraps the response bytes in memory, positioned at zero, so the whole
                // DIP is held in memory. A null content makes the MemoryStream constructor throw
                // ArgumentNullException, which is wrapped as a communication GException.
                return new MemoryStream(resp.DIPContent);
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514024, 23514009, ex.Message, "getDIPContent", this.m_sTrace);
            }
        }

        /// <summary>
        /// Request information about RD proccessing
        /// </summary>
        /// <param name="startByTime"></param>
        /// <returns></returns>
        public SipOutputWebReference.RDPackage[] getRDProcessPackages(System.DateTime startByTime)
        {


            // Like getPackageChanges, this has no argument check and returns the package list as
            // received. The two RD mapping methods below convert RD state strings to enums.
            try
            {
                SipOutputWebReference.SIPOutputInterfaceService soi = this.GetSIPOutputInterfaceServiceReference();

                this.m_sTrace = "REQ";
                SipOutputWebReference.GetRDProcessPackagesRequest req = new Telvovio.Desa.Server.SipOutputWebReference.GetRDProcessPackagesRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.startByTime = startByTime;

                this.m_sTrace = "invoke";
                SipOutputWebReference.GetRDProcessPackagesResponse resp = soi.getRDProcessPackages(req);

                return resp.packageList;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514019, 23514009, ex.Message, "getRDProcessPackages", this.m_sTrace);
            }
        }

        /// <summary>
        /// Enum stavu zpracování DIP v RDP
        /// </summary>
        /// <param name="rdState"></param>
        /// <returns></returns>
        public GRDStateEnum VratEnumProRDState(string rdState)
        {
            // Maps five RD states case-insensitively, for example rd_archived to RD_ARCHIVED.
            // RD_ARCHIVE and RD_ARCHIVED are distinct values and never map to each other, nor do
            // RD_DISCARD and RD_DISCARDED. Any other string throws a GException.
            if (rdState.ToUpper() == "RD_DISCARD")
                return GRDStateEnum.RD_DISCARD;
            else if (rdState.ToUpper() == "RD_ARCHIVE")
                return GRDStateEnum.RD_ARCHIVE;
            else if (rdState.ToUpper() == "RD_DELAYED")
                return GRDStateEnum.RD_DELAYED;
            else if (rdState.ToUpper() == "RD_DISCARDED")
                return GRDStateEnum.RD_DISCARDED;
            else if (rdState.ToUpper() == "RD_ARCHIVED")
                return GRDStateEnum.RD_ARCHIVED;
            else
                throw new GException(23514014, 23514005, rdState); //Špatný status archivalizace [{0}]
        }

        /// <summary>
        /// Enum stavu zpracování procesu v RDP
        /// </summary>
        /// <param name="rdProcState"></param>
        /// <returns></returns>
        public GRDProcStateEnum VratEnumProRDProcState(string rdProcState)
        {
            // Maps six process states case-insensitively, for example rdp_review to RDP_REVIEW.
            // Any other string throws a GException with the state as its argument, and null throws
            // NullReferenceException.
            if (rdProcState.ToUpper() == "RDP_ACCEPTED")
                return GRDProcStateEnum.RDP_ACCEPTED;
            else if (rdProcState.ToUpper() == "RDP_CANCEL")
                return GRDProcStateEnum.RDP_CANCEL;
            else if (rdProcState.ToUpper() == "RDP_FINISHED")
                return GRDProcStateEnum.RDP_FINISHED;
            else if (rdProcState.ToUpper() == "RDP_PROCEED")
                return GRDProcStateEnum.RDP_PROCEED;
            else if (rdProcState.ToUpper() == "RDP_REVIEW")
                return GRDProcStateEnum.RDP_REVIEW;
            else if (rdProcState.ToUpper() == "RDP_SELECT")
                return GRDProcStateEnum.RDP_SELECT;
            else
                throw new GException(23514015, 23514006, rdProcState); //Špatný status archivalizace [{0}]
        }


        #endregion

        #region Administrative Interface Service

        /// <summary>
        /// Upload Nomenclature
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="contentXML"></param>
        /// <returns></returns>
        public DEAAdminWebReference.ImportProblemStatus[] uploadNomenclature(System.DateTime validityFrom, Stream contentXML)
        {
            // Passes DateTime.MinValue as validityTo, which the full overload treats as no end
            // date.
            return this.uploadNomenclature(validityFrom, System.DateTime.MinValue, contentXML);
        }
        /// <summary>
        /// Upload Nomenclature
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="validityTo"></param>
        /// <param name="contentXML"></param>
        /// <returns></returns>
        public DEAAdminWebReference.ImportProblemStatus[] uploadNomenclature(System.DateTime validityFrom, System.DateTime validityTo, Stream contentXML)
        {
            // Length needs a seekable stream. Because this check runs before the try, a
            // NotSupportedException from a non-seekable stream reaches the caller unwrapped, just
            // as a null or empty stream does.
            if (contentXML == null || contentXML.Length == 0)
            {
                throw new GArgumentNullException(23514027, "contentXML Stream"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                this.m_sTrace = "init";
                // Reading starts at the stream's current position and runs to its end. The reader
                // is not disposed, so the stream stays open and remains the caller's to close.
                StreamReader reader = new StreamReader(contentXML);
                // The text is re-encoded as UTF-8 with no byte order mark. StreamReader has already
                // decoded it, using a byte order mark if one is present and UTF-8 otherwise.
                byte[] sFileContentArray = Encoding.UTF8.GetBytes(reader.ReadToEnd());

                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.uploadNomenclatureRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.uploadNomenclatureRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.validityFrom = validityFrom;
                // DateTime.MinValue works as the no-end-date marker: validityTo is then left unset
                // and not marked as specified. An explicit MinValue therefore can never be sent as
                // a real end date.
                if (validityTo == DateTime.MinValue)
                {
                    req.validityToSpecified = false;
                }
                else
                {
                    req.validityTo = validityTo;
                    req.validityToSpecified = true;
                }
                req.contentXML = sFileContentArray;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.uploadNomenclatureResponse resp = deai.uploadNomenclature(req);

                // Returns the service's problem list. A normal return does not mean the import had
                // no problems, because they are reported in this array rather than thrown. The X
                // variants turn a non-empty list into an exception.
                return resp.importProblems;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514026, 23514009, ex.Message, "uploadNomenclature", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Upload Nomenclature... doesn't return ImportProblemStatus[], throws GNonFatalException instead.
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="contentXML"></param>
        public void uploadNomenclatureX(System.DateTime validityFrom, Stream contentXML)
        {
            this.uploadNomenclatureX(validityFrom, System.DateTime.MinValue, contentXML);
        }
        /// <summary>
        /// Upload Nomenclature... doesn't return ImportProblemStatus[], throws GNonFatalException instead.
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="validityTo"></param>
        /// <param name="contentXML"></param>
        public void uploadNomenclatureX(System.DateTime validityFrom, System.DateTime validityTo, Stream contentXML)
        {
            // Argument and communication exceptions from uploadNomenclature pass straight through.
            // When the problem list is empty, the method simply returns.
            DEAAdminWebReference.ImportProblemStatus[] UploadNomenRes = this.uploadNomenclature(validityFrom, validityTo, contentXML);
            if (UploadNomenRes.Length > 0)
            {
                // CreateImportProblemsExc always throws. Each X method passes its own pair of
                // codes, so the resulting exception shows which operation reported the problems.
                this.CreateImportProblemsExc(23514063, 23514017, UploadNomenRes);
            }
        }

        /// <summary>
        /// Upload External Nomenclature
        /// </summary>
        /// <param name="contentXML"></param>
        /// <returns></returns>
        public DEAAdminWebReference.ImportProblemStatus[] uploadExternalNomenclature(Stream contentXML)
        {
            // Uses the same argument check as uploadNomenclature, including the seekable-stream
            // requirement before the try, but sends no validity dates.
            if (contentXML == null || contentXML.Length == 0)
            {
                throw new GArgumentNullException(23514033, "contentXML Stream"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                this.m_sTrace = "init";
                StreamReader reader = new StreamReader(contentXML);
                // StreamReader decodes the text, which is then re-encoded as UTF-8 without a byte
                // order mark, exactly as in uploadNomenclature.
                byte[] sFileContentArray = Encoding.UTF8.GetBytes(reader.ReadToEnd());

                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.uploadExternalNomenclatureRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.uploadExternalNomenclatureRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.contentXML = sFileContentArray;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.uploadExternalNomenclatureResponse resp = deai.uploadExternalNomenclature(req);

                return resp.importProblems;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514034, 23514009, ex.Message, "uploadExternalNomenclature", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Upload External Nomenclature... doesn't return ImportProblemStatus[], throws GNonFatalException instead.
        /// </summary>
        /// <param name="contentXML"></param>
        public void uploadExternalNomenclatureX(Stream contentXML)
        {
            // Throws a GNonFatalException listing the problems when the import reported any;
            // otherwise it returns normally.
            DEAAdminWebReference.ImportProblemStatus[] UploadNomenRes = this.uploadExternalNomenclature(contentXML);
            if (UploadNomenRes.Length > 0)
            {
                this.CreateImportProblemsExc(23514062, 23514016, UploadNomenRes);
            }
        }

        /// <summary>
        /// Update Nomenclature
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="contentXML"></param>
        /// <returns></returns>
        public DEAAdminWebReference.ImportProblemStatus[] updateNomenclature(System.DateTime validityFrom, Stream contentXML)
        {
            // Same check as the other uploads. Only validityFrom is sent, and there is no overload
            // with an end date.
            if (contentXML == null || contentXML.Length == 0)
            {
                throw new GArgumentNullException(23514030, "contentXML Stream"); //hodnota nesmí být prázdná nebo null   
            }

            try
            {
                this.m_sTrace = "init";
                StreamReader reader = new StreamReader(contentXML);
                byte[] sFileContentArray = Encoding.UTF8.GetBytes(reader.ReadToEnd());

                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.updateNomenclatureRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.updateNomenclatureRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.validityFrom = validityFrom;
                req.contentXML = sFileContentArray;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.updateNomenclatureResponse resp = deai.updateNomenclature(req);

                return resp.importProblems;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514029, 23514009, ex.Message, "updateNomenclature", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Update Nomenclature... doesn't return ImportProblemStatus[], throws GNonFatalException instead.
        /// </summary>
        /// <param name="validityFrom"></param>
        /// <param name="contentXML"></param>
        public void updateNomenclatureX(System.DateTime validityFrom, Stream contentXML)
        {
            // Same pattern as the other X variants: an empty problem list returns normally, and a
            // non-empty one is thrown.
            DEAAdminWebReference.ImportProblemStatus[] UploadNomenRes = this.updateNomenclature(validityFrom, contentXML);
            if (UploadNomenRes.Length > 0)
            {
                this.CreateImportProblemsExc(23514061, 23514015, UploadNomenRes);
            }
        }

        /// <summary>
        /// Setup User
        /// </summary>
        /// <param name="name"></param>
        /// <param name="surname"></param>
        /// <param name="email"></param>
        /// <param name="login"></param>
        /// <param name="passwordHash"></param>
        /// <param name="hashAlg"></param>
        public void setupUser(string name, string surname, string email, string login, string passwordHash, GDesaPwdHashAlgsTypeEnum hashAlg)
        {
            // Shorthand that passes false for isSuperAdmin.
            this.setupUser(name, surname, email, false, login, passwordHash, hashAlg);
        }
        /// <summary>
        /// Setup User
        /// </summary>
        /// <param name="name"></param>
        /// <param name="surname"></param>
        /// <param name="email"></param>
        /// <param name="isSuperAdmin"></param>
        /// <param name="login"></param>
        /// <param name="passwordHash"></param>
        /// <param name="hashAlg"></param>
        public void setupUser(string name, string surname, string email, bool isSuperAdmin, string login, string passwordHash, GDesaPwdHashAlgsTypeEnum hashAlg)
        {
            // Name, surname, login and password hash must be non-empty, but email is only checked
            // for null, so an empty email is sent as is. The password arrives already hashed;
            // nothing here computes or verifies the hash against hashAlg.
            if (name == null || name.Length == 0)
            {
                throw new GArgumentNullException(23514037, "name"); //hodnota nesmí být prázdná nebo null    
            }
            if (surname == null || surname.Length == 0)
            {
                throw new GArgumentNullException(23514038, "surname"); //hodnota nesmí být prázdná nebo null    
            }
            if (email == null)
            {
                throw new GArgumentNullException(23514039, "email"); //hodnota nesmí být prázdná nebo null    
            }
            if (login == null || login.Length == 0)
            {
                throw new GArgumentNullException(23514040, "login"); //hodnota nesmí být prázdná nebo null    
            }
            if (passwordHash == null || passwordHash.Length == 0)
            {
                throw new GArgumentNullException(23514041, "passwordHash"); //hodnota nesmí být prázdná nebo null    
            }

            // Maps the enum to the algorithm name that is sent. MD5, SHA1, SHA384 and SHA512 get
            // their own names, for example SHA384 gives SHA-384, and any other value falls back to
            // SHA-256. This runs before the try and never throws.
            string hashAlgS = "SHA-256";
            if (hashAlg == GDesaPwdHashAlgsTypeEnum.MD5)
                hashAlgS = "MD5";
            if (hashAlg == GDesaPwdHashAlgsTypeEnum.SHA1)
                hashAlgS = "SHA-1";
            if (hashAlg == GDesaPwdHashAlgsTypeEnum.SHA384)
                hashAlgS = "SHA-384";
            if (hashAlg == GDesaPwdHashAlgsTypeEnum.SHA512)
                hashAlgS = "SHA-512";
               
            try
            {
                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.setupUserRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.setupUserRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.name = name;
                req.surname = surname;
                req.email = email;
                req.login = login;
                req.passwordHash = passwordHash;
                // The super admin flag is always marked as present, so false is sent explicitly as
                // well as true.
                req.isSuperAdminSpecified = true;
                req.isSuperAdmin = isSuperAdmin;
                req.hashAlg = hashAlgS;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.setupUserResponse resp = deai.setupUser(req);
                // The status check ignores case. Any status other than OK becomes a GException
                // naming setupUser and the status text. A null status becomes
                // NullReferenceException, which the general catch wraps as a communication error.
                if (resp.status.ToUpper() != "OK")
                {
                    throw new GException(23514036, 23514013, "setupUser", resp.status); //Funkce [{0}] vrací chybu [{1}]    
                }
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514035, 23514009, ex.Message, "setupUser", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }


        /// <summary>
        /// Delete User
        /// </summary>
        /// <param name="login"></param>
        public void deleteUser(string login)
        {
            // The login names the account to remove. The userLogin sent with it is this
            // connector's own DESA user login, not the target account.
            if (login == null || login.Length == 0)
            {
                throw new GArgumentNullException(23514043, "login"); //hodnota nesmí být prázdná nebo null     
            }

            try
            {
                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.deleteUserRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.deleteUserRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.login = login;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.deleteUserResponse resp = deai.deleteUser(req);

                // Uses the same case-insensitive OK check as setupUser; the status text is passed
                // into the GException.
                if (resp.status.ToUpper() != "OK")
                {
                    throw new GException(23514044, 23514013, "deleteUser", resp.status); //Funkce [{0}] vrací chybu [{1}]    
                }
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514045, 23514009, ex.Message, "deleteUser", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Set User Roles
        /// </summary>
        /// <param name="login"></param>
        /// <param name="roles"></param>
        public void setUserRoles(string login, DEAAdminWebReference.Role[] roles)
        {
            if (login == null || login.Length == 0)
            {
                throw new GArgumentNullException(23514046, "login"); //hodnota nesmí být prázdná nebo null     
            }
            // Only null is refused, so an empty roles array is sent to the service as is.
            if (roles == null)
            {
                throw new GArgumentNullException(23514047, "roles"); //hodnota nesmí být prázdná nebo null     
            }

            try
            {
                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.setUserRolesRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.setUserRolesRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.login = login;
                req.roles = roles;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.setUserRolesResponse resp = deai.setUserRoles(req);

                if (resp.status.ToUpper() != "OK")
                {
                    throw new GException(23514048, 23514013, "setUserRoles", resp.status); //Funkce [{0}] vrací chybu [{1}]    
                }
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514052, 23514009, ex.Message, "setUserRoles", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Set User Locations
        /// </summary>
        /// <param name="login"></param>
        /// <param name="locations"></param>
        public void setUserLocations(string login, DEAAdminWebReference.Location[] locations)
        {
            if (login == null || login.Length == 0)
            {
                throw new GArgumentNullException(23514049, "login"); //hodnota nesmí být prázdná nebo null     
            }
            // Only null is refused, so an empty locations array is sent to the service as is.
            if (locations == null)
            {
                throw new GArgumentNullException(23514050, "locations"); //hodnota nesmí být prázdná nebo null     
            }

            try
            {
                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.setUserLocationsRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.setUserLocationsRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;
                req.login = login;
                req.locations = locations;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.setUserLocationsResponse resp = deai.setUserLocations(req);

                if (resp.status.ToUpper() != "OK")
                {
                    throw new GException(23514051, 23514013, "setUserLocations", resp.status); //Funkce [{0}] vrací chybu [{1}]    
                }
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514053, 23514009, ex.Message, "setUserLocations", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }

        /// <summary>
        /// Get users
        /// </summary>
        /// <returns></returns>
        public DEAAdminWebReference.User[] getUsers()
        {
            try
            {
                DEAAdminWebReference.DEAAdminInterfaceService deai = this.GetDEAAdminInterfaceServiceReference();

                this.m_sTrace = "REQ";
                DEAAdminWebReference.getUsersRequest req = new Telvovio.Desa.Server.DEAAdminWebReference.getUsersRequest();
                req.userLogin = this.DesaUserLogin;
                req.Item = this.ProducerID;

                this.m_sTrace = "invoke";
                DEAAdminWebReference.getUsersResponse resp = deai.getUsers(req);

                string retCode = resp.status;
                // The status must equal OK apart from case before any users are returned; any
                // other value is thrown with the status text.
                if (retCode.ToUpper() != "OK")
                {
                    throw new GException(23514055, 23514013, "getUsers", retCode); //Funkce [{0}] vrací chybu [{1}]    
                }

                // The user array is returned unchanged, without copying or mapping.
                return resp.users;
            }
            catch (GException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GException(23514054, 23514009, ex.Message, "getUsers", this.m_sTrace); //Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})
            }
        }
        #endregion

        /// <summary>
        /// Builds the connect string that becomes the trace for service 1 (submission), 2 (output)
        /// or 3 (admin). typ_aut is written as the fixed text Basic whatever m_TypAuth holds, and
        /// no password is included. For example, service 2 with URL U, auth login a, DESA login d
        /// and headers off gives connect:U;typ_aut=Basic;cred_login=a;desa_usr=d;http_headers=OFF.
        /// </summary>
        private void DoConnectTrace(short serviceId)
        {
            string typ_aut = "typ_aut=Basic";
            string cred_login = "cred_login=" + this.AuthLogin;
            string des_usr = "desa_usr=" + this.DesaUserLogin;

            string http_headers;
            if (this.CreateAuthHeader)
                http_headers = "http_headers=ON";
            else
                http_headers = "http_headers=OFF";

            string cnnStr = typ_aut + ";" + cred_login + ";" + des_usr + ";" + http_headers;
            if (serviceId == 1)
            {
                this.m_sTrace = "connect:" + this.SipSubmissionServiceUrl + ";" + cnnStr;
            }
            else if (serviceId == 2)
            {
                this.m_sTrace = "connect:" + this.SipOutputServiceUrl + ";" + cnnStr;
            }
            else if (serviceId == 3)
            {
                this.m_sTrace = "connect:" + this.DEAAdminServiceUrl + ";" + cnnStr;
            }
            else
            {
                // Any other id throws a GException. The three factories pass only 1, 2 or 3.
                throw new GException(23514060, 23514014); //Neznámá webová služba    
            }
        }

        /// <summary>
        /// Creates a new proxy on every call, so nothing is kept between calls and the credentials
        /// and CreateAuthHeader are applied afresh each time. DoConnectTrace runs first, so a
        /// failure while the proxy is built is reported with the output service's connect string.
        /// </summary>
        private SipOutputWebReference.SIPOutputInterfaceService GetSIPOutputInterfaceServiceReference()
        {
            this.DoConnectTrace(2);
            SipOutputWebReference.SIPOutputInterfaceService oserv; //DESA need authentication to initialize the web service. 
            oserv = new Telvovio.Desa.Server.SipOutputWebReference.SIPOutputInterfaceService();
            oserv.Url = this.SipOutputServiceUrl;
            // Credentials come from AuthLogin and AuthPwd, which only the login/password branch of
            // the constructor fills; windows sends the credentials of the account the caller runs
            // under, and clientCert attaches the certificate from CertPath.
            NetworkCredential credentials = new NetworkCredential(this.AuthLogin, this.AuthPwd);
            oserv.Credentials = credentials;
            // For clientCert, the certificate file is read from CertPath on every proxy creation.
            // A missing file or wrong password throws here, and the calling method wraps that
            // exception with the connect trace.
            if (this.m_TypAuth == GDesaAuthTypeEnum.windows)
                oserv.UseDefaultCredentials = true;
            else if (this.m_TypAuth == GDesaAuthTypeEnum.clientCert)
                oserv.ClientCertificates.Add(new X509Certificate2(this.CertPath, this.CertPwd));
            // Copies the current CreateAuthHeader value, so toggling the public property only
            // affects proxies created afterwards.
            oserv.AddAuthIntoHttpHeader = this.CreateAuthHeader;

            return oserv;
        }

        /// <summary>
        /// Same construction as the output factory, using the submission URL and trace id 1.
        /// </summary>
        private SipSubmissionWebReference.SIPSubmissionService GetSIPSubmissionServiceReference()
        {
            this.DoConnectTrace(1);
            SipSubmissionWebReference.SIPSubmissionService sserv;
            sserv = new Telvovio.Desa.Server.SipSubmissionWebReference.SIPSubmissionService();
            sserv.Url = this.SipSubmissionServiceUrl;
            NetworkCredential credentials = new NetworkCredential(this.AuthLogin, this.AuthPwd);
            sserv.Credentials = credentials;
            if (this.m_TypAuth == GDesaAuthTypeEnum.windows)
                sserv.UseDefaultCredentials = true;
            else if (this.m_TypAuth == GDesaAuthTypeEnum.clientCert)
                sserv.ClientCertificates.Add(new X509Certificate2(this.CertPath, this.CertPwd));
            sserv.AddAuthIntoHttpHeader = this.CreateAuthHeader;

            return sserv;
        }

        /// <summary>
        /// Same construction again, using the admin URL and trace id 3.
        /// </summary>
        private DEAAdminWebReference.DEAAdminInterfaceService GetDEAAdminInterfaceServiceReference()
        {
            this.DoConnectTrace(3);
            DEAAdminWebReference.DEAAdminInterfaceService deadm;//DESA need authentication to initialize the web service. 
            deadm = new Telvovio.Desa.Server.DEAAdminWebReference.DEAAdminInterfaceService();
            deadm.Url = this.DEAAdminServiceUrl;
            NetworkCredential credentials = new NetworkCredential(this.AuthLogin, this.AuthPwd);
            deadm.Credentials = credentials;
            if (this.m_TypAuth == GDesaAuthTypeEnum.windows)
                deadm.UseDefaultCredentials = true;
            else if (this.m_TypAuth == GDesaAuthTypeEnum.clientCert)
                deadm.ClientCertificates.Add(new X509Certificate2(this.CertPath, this.CertPwd));
            deadm.AddAuthIntoHttpHeader = this.CreateAuthHeader;

            return deadm;
        }

        /// <summary>
        /// Builds one line per problem in the form index z count - [typ: csType] text; and then
        /// throws a GNonFatalException with the given codes, so it never returns normally. With two
        /// problems, the first line starts with 1 z 2 and the second with 2 z 2. The X wrappers
        /// call it only with a non-empty array.
        /// </summary>
        private void CreateImportProblemsExc(int excCode, int resCode, DEAAdminWebReference.ImportProblemStatus[] importProblemsArr)
        {
            StringBuilder problems = new StringBuilder();
            for (int i = 0; i < importProblemsArr.Length; i++)
            {
                problems.AppendLine(string.Format("{0} z {1} - [typ: {2}] {3}; "
                    , (i + 1).ToString(), importProblemsArr.Length.ToString(), importProblemsArr[i].csType, importProblemsArr[i].text));
            }
            // The StringBuilder itself is passed as the argument; it is not converted to a string
            // here.
            throw new GNonFatalException(excCode, resCode, problems); //Upload Nomenclature returns some problems: {0}    
        }
    }
}

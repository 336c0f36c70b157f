/*
 * Client proxy and message classes for the SIP submission SOAP service: starting and ending an
 * asynchronous package submission, reading one package's state, and listing state changes since a
 * given time. The start response returns an idSIPVersion, which the end and status requests then
 * carry. Each method passes its request to Invoke with the operation name and casts element 0 of
 * the result.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Telvovio.Desa.Server.SipSubmissionWebReference
{
    /// <summary>
    /// Proxy of the DESA SIP Submission service.
    /// </summary>
    [WebServiceBinding(Name = "SIPSubmissionServiceBinding", Namespace = SIPSubmissionService.Ns)]
    public class SIPSubmissionService : DesaSoapClientProtocol
    {
        public const string Ns = "urn:desa:sipsubmission";

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("AsyncSubmitPackageStartResponse", Namespace = Ns)]
        public AsyncSubmitPackageStartResponse asyncSubmitPackageStart([XmlElement(Namespace = Ns)] AsyncSubmitPackageStartRequest AsyncSubmitPackageStartRequest)
        {
            return (AsyncSubmitPackageStartResponse)this.Invoke("asyncSubmitPackageStart", new object[] { AsyncSubmitPackageStartRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("AsyncSubmitPackageEndResponse", Namespace = Ns)]
        public AsyncSubmitPackageEndResponse asyncSubmitPackageEnd([XmlElement(Namespace = Ns)] AsyncSubmitPackageEndRequest AsyncSubmitPackageEndRequest)
        {
            return (AsyncSubmitPackageEndResponse)this.Invoke("asyncSubmitPackageEnd", new object[] { AsyncSubmitPackageEndRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetPackageStatusResponse", Namespace = Ns)]
        public GetPackageStatusResponse getPackageStatus([XmlElement(Namespace = Ns)] GetPackageStatusRequest GetPackageStatusRequest)
        {
            return (GetPackageStatusResponse)this.Invoke("getPackageStatus", new object[] { GetPackageStatusRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetPackageChangesResponse", Namespace = Ns)]
        public GetPackageChangesResponse getPackageChanges([XmlElement(Namespace = Ns)] GetPackageChangesRequest GetPackageChangesRequest)
        {
            return (GetPackageChangesResponse)this.Invoke("getPackageChanges", new object[] { GetPackageChangesRequest })[0];
        }
    }

    /// <summary>
    /// XmlEnum sets the wire text, so SHA1 is written as "SHA-1", SHA256 as "SHA-256" and so on,
    /// while MD5 has no attribute and is written as "MD5"; if a response contains any other text,
    /// deserialization throws InvalidOperationException.
    /// </summary>
    public enum FileHashAlg
    {
        MD5,
        [XmlEnum("SHA-1")]
        SHA1,
        [XmlEnum("SHA-256")]
        SHA256,
        [XmlEnum("SHA-384")]
        SHA384,
        [XmlEnum("SHA-512")]
        SHA512
    }

    public class AsyncSubmitPackageStartRequest : DesaRequest
    {
        public string producerSIPID;
        /// <summary>
        /// fileSize is an int, so it can describe a file of at most int.MaxValue bytes.
        /// </summary>
        public int fileSize;
        /// <summary>
        /// The checksum travels as a string, so the caller must turn the raw hash bytes into text;
        /// no encoding is fixed in this class.
        /// </summary>
        public string fileCheckSum;
        public FileHashAlg fileHashAlg;
        /// <summary>
        /// When this flag is false, fileHashAlg is left out of the request entirely, even though
        /// the field still holds MD5, the enum's default value.
        /// </summary>
        [XmlIgnore]
        public bool fileHashAlgSpecified;
    }

    public class AsyncSubmitPackageStartResponse
    {
        public string idSIPVersion;
    }

    public class AsyncSubmitPackageEndRequest : DesaRequest
    {
        public string idSIPVersion;
    }

    public class AsyncSubmitPackageEndResponse
    {
        /// <summary>
        /// retCode is returned as free text and is not checked by the proxy.
        /// </summary>
        public string retCode;
    }

    public class GetPackageStatusRequest : DesaRequest
    {
        public string idSIPVersion;
    }

    public class GetPackageStatusResponse
    {
        public string producerSIPID;
        public string packageStateCode;
        public string packageStateText;
    }

    public class GetPackageChangesRequest : DesaRequest
    {
        public DateTime startByTime;
    }

    public class GetPackageChangesResponse
    {
        /// <summary>
        /// changeList is written as a wrapper element that holds one PackageChanges entry per
        /// package version whose state code changed.
        /// </summary>
        public PackageChanges[] changeList;
    }

    public class PackageChanges
    {
        public string idSIPVersion;
        public string packageStateCode;
    }
}

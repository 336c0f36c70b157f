/*
 * Client proxy and message classes for the SIP output SOAP service: requesting a DIP for a list of
 * package versions, reading its state and content, and listing packages from a start time. The
 * methods follow the same pattern as the other proxies: one request object goes in, Invoke is
 * called with the operation name, element 0 is cast to the response type, and the elements are
 * qualified with "urn:desa:sipoutput".
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Telvovio.Desa.Server.SipOutputWebReference
{
    /// <summary>
    /// Proxy of the DESA SIP Output service.
    /// </summary>
    [WebServiceBinding(Name = "SIPOutputInterfaceServiceBinding", Namespace = SIPOutputInterfaceService.Ns)]
    public class SIPOutputInterfaceService : DesaSoapClientProtocol
    {
        public const string Ns = "urn:desa:sipoutput";

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("RequestDIPResponse", Namespace = Ns)]
        public RequestDIPResponse requestDIP([XmlElement(Namespace = Ns)] RequestDIPRequest RequestDIPRequest)
        {
            // The response element names here start with a capital letter, matching the class
            // names ("RequestDIPResponse"), while the operation names passed to Invoke are
            // lower-case.
            return (RequestDIPResponse)this.Invoke("requestDIP", new object[] { RequestDIPRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetDIPStatusResponse", Namespace = Ns)]
        public GetDIPStatusResponse getDIPStatus([XmlElement(Namespace = Ns)] GetDIPStatusRequest GetDIPStatusRequest)
        {
            return (GetDIPStatusResponse)this.Invoke("getDIPStatus", new object[] { GetDIPStatusRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetDIPContentResponse", Namespace = Ns)]
        public GetDIPContentResponse getDIPContent([XmlElement(Namespace = Ns)] GetDIPContentRequest GetDIPContentRequest)
        {
            return (GetDIPContentResponse)this.Invoke("getDIPContent", new object[] { GetDIPContentRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetRDProcessPackagesResponse", Namespace = Ns)]
        public GetRDProcessPackagesResponse getRDProcessPackages([XmlElement(Namespace = Ns)] GetRDProcessPackagesRequest GetRDProcessPackagesRequest)
        {
            return (GetRDProcessPackagesResponse)this.Invoke("getRDProcessPackages", new object[] { GetRDProcessPackagesRequest })[0];
        }
    }

    public class PackageID
    {
        public string idSIPVersion;
    }

    public class RequestDIPRequest : DesaRequest
    {
        /// <summary>
        /// Each PackageID entry carries only an idSIPVersion and is written as its own element
        /// inside a packageList wrapper.
        /// </summary>
        public PackageID[] packageList;
        public bool sendByEmail;
        /// <summary>
        /// sendByEmail is sent only when this flag is true; otherwise the element is left out.
        /// </summary>
        [XmlIgnore]
        public bool sendByEmailSpecified;
    }

    public class RequestDIPResponse
    {
        public string idDIP;
        public string DIPState;
    }

    public class GetDIPStatusRequest : DesaRequest
    {
        public string idDIP;
    }

    public class GetDIPStatusResponse
    {
        public string DIPState;
    }

    public class GetDIPContentRequest : DesaRequest
    {
        public string idDIP;
    }

    public class GetDIPContentResponse
    {
        /// <summary>
        /// The DIP content arrives as base64 text and is decoded to raw bytes here; its inner
        /// format is not fixed by this class.
        /// </summary>
        public byte[] DIPContent;
    }

    public class GetRDProcessPackagesRequest : DesaRequest
    {
        /// <summary>
        /// startByTime has no Specified flag, so an unset value goes out as DateTime.MinValue.
        /// </summary>
        public DateTime startByTime;
    }

    public class GetRDProcessPackagesResponse
    {
        public RDPackage[] packageList;
    }

    public class RDPackage
    {
        public string idSIPVersion;
        /// <summary>
        /// rdState and rdProcState are plain strings and are not typed as enums, so any text the
        /// server sends is accepted.
        /// </summary>
        public string rdState;
        public string rdProcState;
    }
}

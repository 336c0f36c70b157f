/*
 * Client proxy and message classes for the DEA administration SOAP service: nomenclature upload,
 * external upload and update, and user setup, deletion, roles, locations and listing. Each proxy
 * method wraps its single request object in an array, passes it to the inherited Invoke together
 * with the operation name, and casts element 0 of the result to the response type. Every request
 * derives from DesaRequest, so it also carries userLogin and the producerID item, and
 * XmlSerializer writes the public fields of each class as XML elements.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Telvovio.Desa.Server.DEAAdminWebReference
{
    /// <summary>
    /// Proxy of the DESA DEA Admin service.
    /// </summary>
    [WebServiceBinding(Name = "DEAAdminInterfaceServiceBinding", Namespace = DEAAdminInterfaceService.Ns)]
    public class DEAAdminInterfaceService : DesaSoapClientProtocol
    {
        /// <summary>
        /// Ns is used by the binding and by every parameter and return element, so changing it
        /// renames every request and response root element on the wire.
        /// </summary>
        public const string Ns = "urn:desa:deaadmin";

        /// <summary>
        /// With Literal use and Bare parameters, the request object itself becomes the only child
        /// of the SOAP Body, named after the parameter ("uploadNomenclatureRequest"), and is not
        /// wrapped in an element named after the method.
        /// </summary>
        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("uploadNomenclatureResponse", Namespace = Ns)]
        public uploadNomenclatureResponse uploadNomenclature([XmlElement(Namespace = Ns)] uploadNomenclatureRequest uploadNomenclatureRequest)
        {
            // Invoke returns the return value at index 0; a SOAP fault from the server is thrown
            // here as a SoapException and does not come back as a null response.
            return (uploadNomenclatureResponse)this.Invoke("uploadNomenclature", new object[] { uploadNomenclatureRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("uploadExternalNomenclatureResponse", Namespace = Ns)]
        public uploadExternalNomenclatureResponse uploadExternalNomenclature([XmlElement(Namespace = Ns)] uploadExternalNomenclatureRequest uploadExternalNomenclatureRequest)
        {
            return (uploadExternalNomenclatureResponse)this.Invoke("uploadExternalNomenclature", new object[] { uploadExternalNomenclatureRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("updateNomenclatureResponse", Namespace = Ns)]
        public updateNomenclatureResponse updateNomenclature([XmlElement(Namespace = Ns)] updateNomenclatureRequest updateNomenclatureRequest)
        {
            return (updateNomenclatureResponse)this.Invoke("updateNomenclature", new object[] { updateNomenclatureRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("setupUserResponse", Namespace = Ns)]
        public setupUserResponse setupUser([XmlElement(Namespace = Ns)] setupUserRequest setupUserRequest)
        {
            return (setupUserResponse)this.Invoke("setupUser", new object[] { setupUserRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("deleteUserResponse", Namespace = Ns)]
        public deleteUserResponse deleteUser([XmlElement(Namespace = Ns)] deleteUserRequest deleteUserRequest)
        {
            return (deleteUserResponse)this.Invoke("deleteUser", new object[] { deleteUserRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("setUserRolesResponse", Namespace = Ns)]
        public setUserRolesResponse setUserRoles([XmlElement(Namespace = Ns)] setUserRolesRequest setUserRolesRequest)
        {
            return (setUserRolesResponse)this.Invoke("setUserRoles", new object[] { setUserRolesRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("setUserLocationsResponse", Namespace = Ns)]
        public setUserLocationsResponse setUserLocations([XmlElement(Namespace = Ns)] setUserLocationsRequest setUserLocationsRequest)
        {
            return (setUserLocationsResponse)this.Invoke("setUserLocations", new object[] { setUserLocationsRequest })[0];
        }

        [SoapDocumentMethod(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getUsersResponse", Namespace = Ns)]
        public getUsersResponse getUsers([XmlElement(Namespace = Ns)] getUsersRequest getUsersRequest)
        {
            return (getUsersResponse)this.Invoke("getUsers", new object[] { getUsersRequest })[0];
        }
    }

    public class ImportProblemStatus
    {
        public string csType;
        public string text;
    }

    public class uploadNomenclatureRequest : DesaRequest
    {
        /// <summary>
        /// validityFrom has no Specified flag, so it is always sent, even as DateTime.MinValue when
        /// the caller never set it.
        /// </summary>
        public DateTime validityFrom;
        public DateTime validityTo;
        /// <summary>
        /// XmlSerializer writes validityTo only when this flag is true, and on reading it sets the
        /// flag only if the element was present.
        /// </summary>
        [XmlIgnore]
        public bool validityToSpecified;
        /// <summary>
        /// byte[] fields travel as base64 text and are decoded back to raw bytes by the serializer.
        /// </summary>
        public byte[] contentXML;
    }

    public class uploadNomenclatureResponse
    {
        /// <summary>
        /// An array field is serialized as a wrapper element that holds one ImportProblemStatus
        /// element per entry.
        /// </summary>
        public ImportProblemStatus[] importProblems;
    }

    public class uploadExternalNomenclatureRequest : DesaRequest
    {
        public byte[] contentXML;
    }

    public class uploadExternalNomenclatureResponse
    {
        public ImportProblemStatus[] importProblems;
    }

    public class updateNomenclatureRequest : DesaRequest
    {
        public DateTime validityFrom;
        public byte[] contentXML;
    }

    public class updateNomenclatureResponse
    {
        public ImportProblemStatus[] importProblems;
    }

    public class setupUserRequest : DesaRequest
    {
        public string name;
        public string surname;
        public string email;
        public string login;
        public string passwordHash;
        public bool isSuperAdmin;
        /// <summary>
        /// When this flag is false, isSuperAdmin is not sent at all, so the server never receives
        /// an explicit false.
        /// </summary>
        [XmlIgnore]
        public bool isSuperAdminSpecified;
        public string hashAlg;
    }

    public class setupUserResponse
    {
        public string status;
    }

    public class deleteUserRequest : DesaRequest
    {
        public string login;
    }

    public class deleteUserResponse
    {
        public string status;
    }

    public class Role
    {
        public string code;
    }

    public class setUserRolesRequest : DesaRequest
    {
        public string login;
        public Role[] roles;
    }

    public class setUserRolesResponse
    {
        public string status;
    }

    public class Location
    {
        public string code;
    }

    public class setUserLocationsRequest : DesaRequest
    {
        public string login;
        public Location[] locations;
    }

    public class setUserLocationsResponse
    {
        public string status;
    }

    /// <summary>
    /// This request has no fields of its own; it carries only userLogin and the producerID item
    /// from DesaRequest.
    /// </summary>
    public class getUsersRequest : DesaRequest
    {
    }

    public class getUsersResponse
    {
        public string status;
        public User[] users;
    }

    public class User
    {
        public string login;
        public string name;
        public string surname;
        public string email;
        /// <summary>
        /// Unlike setupUserRequest, User has no Specified flag here, so isSuperAdmin reads as false
        /// when the element is absent.
        /// </summary>
        public bool isSuperAdmin;
        public Role[] roles;
        public Location[] locations;
    }
}

using System;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Telvovio.Desa.Server
{
    /// <summary>
    /// Common base of the three DESA service proxies.
    /// </summary>
    public class DesaSoapClientProtocol : SoapHttpClientProtocol
    {
        /// <summary>
        /// When true, every request carries "Authorization: Basic base64(login:password)" taken
        /// from Credentials. When false, credentials go out only after the server answers 401.
        /// </summary>
        public bool AddAuthIntoHttpHeader;

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            if (this.AddAuthIntoHttpHeader)
            {
                NetworkCredential cred = this.Credentials.GetCredential(uri, "Basic");
                request.Headers[HttpRequestHeader.Authorization] = "Basic "
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes(cred.UserName + ":" + cred.Password));
            }
            return request;
        }
    }

    /// <summary>
    /// Fields that every request of the three services carries.
    /// </summary>
    public abstract class DesaRequest
    {
        public string userLogin;
        [XmlElement("producerID", typeof(int))]
        public object Item;
    }
}

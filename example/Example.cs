/*
 * Reads a local file, computes its SHA-256 hash and passes the file name, byte count and hash to
 * the connector's AsyncSubmitPackageStart. It then calls AsyncSubmitPackageEnd with the
 * idSIPVersion that call returned, reads the package status for that same id, and prints both.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Telvovio.Desa.Server;
using Telvovio.Desa.Server.SipSubmissionWebReference;

namespace Telvovio.Desa.Example
{
    /// <summary>
    /// Submits one file to DESA and prints its idSIPVersion and state.
    /// Usage: Example.exe BASE_URL LOGIN PASSWORD FILE
    /// </summary>
    public static class Example
    {
        public static void Main(string[] args)
        {
            string baseUrl = args[0];
            GDesaConnector desa = new GDesaConnector(baseUrl + "desa/SIPSubmissionService", baseUrl + "desa/SIPOutputInterfaceService"
                , baseUrl + "desa/DEAAdminInterfaceService", GDesaAuthTypeEnum.basic, args[1], args[1], args[2], 1);

            byte[] content = File.ReadAllBytes(args[3]);
            byte[] checkSum;
            using (SHA256 sha = SHA256.Create())
                checkSum = sha.ComputeHash(content);

            string idSIPVersion = desa.AsyncSubmitPackageStart(Path.GetFileName(args[3]), content.Length, checkSum
                , FileHashAlg.SHA256);
            desa.AsyncSubmitPackageEnd(idSIPVersion);
            GSipInfoStruct status = desa.getPackageStatus(idSIPVersion);

            Console.WriteLine("idSIPVersion: " + idSIPVersion);
            Console.WriteLine("state: " + status.packageStateCode);
        }
    }
}

/*
 * Exceptions whose message is looked up in a fixed table by resCode and filled in with
 * string.Format over the given args; excCode is only stored for the caller to read.
 * GArgumentNullException always uses resCode 23514003 with the parameter name, and
 * GNonFatalException passes every code through unchanged.
 */
using System;
using System.Collections.Generic;

namespace Telvovio.General
{
    /// <summary>
    /// Výjimka se dvěma kódy: excCode určuje místo vzniku, resCode text zprávy, do kterého se
    /// dosadí args.
    /// </summary>
    public class GException : Exception
    {
        //texty zprav podle resCode
        private static readonly Dictionary<int, string> m_Texts = new Dictionary<int, string>
        {
            { 23514002, "Nezadány DESA user login" },
            { 23514003, "hodnota nesmí být prázdná nebo null [{0}]" },
            { 23514004, "Neznámý stav DIP v DESA [{0}]" },
            { 23514005, "Špatný status archivalizace [{0}]" },
            { 23514006, "Špatný status archivalizace [{0}]" },
            { 23514007, "nezadáno prihl. j. k WSDL" },
            { 23514008, "Nezadán certifik.serv. klíč" },
            { 23514009, "Chyba komunikace s DESA Web Services [{0}] v [{1}] (stopa: {2})" },
            { 23514010, "Chyba funkce [{0}]" },
            { 23514011, "Neznámý stav SIP balíčku v DESA [{0}]" },
            { 23514012, "idSIPVersion je prázdné nebo null" },
            { 23514013, "Funkce [{0}] vrací chybu [{1}]" },
            { 23514014, "Neznámá webová služba" },
            { 23514015, "Update Nomenclature returns some problems: {0}" },
            { 23514016, "Upload External Nomenclature returns some problems: {0}" },
            { 23514017, "Upload Nomenclature returns some problems: {0}" },
        };

        private int m_nExcCode;
        private int m_nResCode;

        public int ExcCode { get { return m_nExcCode; } }
        public int ResCode { get { return m_nResCode; } }

        /// <summary>
        /// The table lookup runs inside the base constructor call, so a resCode missing from
        /// m_Texts throws KeyNotFoundException instead of creating a GException, and passing fewer
        /// args than the text has placeholders throws FormatException; for example, resCode
        /// 23514013 with args "f" and "x" gives "Funkce [f] vrací chybu [x]".
        /// </summary>
        public GException(int excCode, int resCode, params object[] args)
            : base(string.Format(m_Texts[resCode], args))
        {
            this.m_nExcCode = excCode;
            this.m_nResCode = resCode;
        }
    }

    /// <summary>
    /// Prázdný nebo null argument.
    /// </summary>
    public class GArgumentNullException : GException
    {
        public GArgumentNullException(int excCode, string paramName)
            : base(excCode, 23514003, paramName)
        {
        }
    }

    /// <summary>
    /// Chyba, po které může volající pokračovat (např. problémy importu nomenklatury).
    /// </summary>
    public class GNonFatalException : GException
    {
        public GNonFatalException(int excCode, int resCode, params object[] args)
            : base(excCode, resCode, args)
        {
        }
    }
}

namespace Telvovio.Desa.Server
{
    /// <summary>
    /// Typ autorizace: žádná, login + heslo, nebo certifikát.
    /// </summary>
    public enum GDesaAuthTypeEnum
    {
        windows,
        basic,
        clientCert
    }

    /// <summary>
    /// Algoritmus, kterým volající spočítal hash hesla uživatele.
    /// </summary>
    public enum GDesaPwdHashAlgsTypeEnum
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }

    /// <summary>
    /// Stav zpracování SIP balíčku v DESA.
    /// </summary>
    public enum GSipStatusEnum
    {
        AI_RECEIVED,
        AI_AV_INP_OK,
        AI_FORM_OK,
        AI_INFECTED,
        AI_QA_ERR,
        AI_IC_OK,
        AI_EDIT,
        AI_REJECT,
        AI_INVALID,
        AI_DM_OK,
        AI_AS_REP,
        AI_AS_OK,
        AI_ACC_REP,
        AI_ACC_OK,
        AI_ERROR
    }

    /// <summary>
    /// Stav DIP.
    /// </summary>
    public enum GDipStatusEnum
    {
        DIP_READY,
        DIP_CONFIRM,
        DIP_CREATED,
        DIP_REJECT,
        DIP_SENT
    }

    /// <summary>
    /// Stav zpracování DIP v RDP.
    /// </summary>
    public enum GRDStateEnum
    {
        RD_DISCARD,
        RD_ARCHIVE,
        RD_DELAYED,
        RD_DISCARDED,
        RD_ARCHIVED
    }

    /// <summary>
    /// Stav zpracování procesu v RDP.
    /// </summary>
    public enum GRDProcStateEnum
    {
        RDP_ACCEPTED,
        RDP_CANCEL,
        RDP_FINISHED,
        RDP_PROCEED,
        RDP_REVIEW,
        RDP_SELECT
    }

    /// <summary>
    /// Stav SIP balíčku, jak ho vrací getPackageStatus.
    /// </summary>
    public struct GSipInfoStruct
    {
        public string producerSipId;
        public string packageStateCode;
        public string packageStateText;
    }

    /// <summary>
    /// Nový DIP, jak ho vrací requestDIP.
    /// </summary>
    public struct GDipInfoStruct
    {
        public string idDIP;
        public string DIPState;
    }
}

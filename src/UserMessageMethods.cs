namespace UserMessage
{
    /// <summary>
    /// Kinds of licence message that can be shown to the user.
    /// </summary>
    public enum LicenseErrorType
    {
        DongleNotConnected,
        ExpirationWarning,
        LicenseError
    }

    public enum UserMessageBrand
    {
        TALSANIX,
        DELPHI,
        IXREFEN,
        OPUS,
        ECLIPSE,
        /// <summary>
        /// GetBrand returns this when no brand is stored.
        /// </summary>
        NOBRAND,
        VALDERIA
    }
}

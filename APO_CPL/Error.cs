namespace APO_CPL
{
    /// <summary>
    /// Result of SetPropertyValue and EventHandlerMapping
    /// </summary>
    public enum Error
    {
        /// <summary>
        /// Zero, matching the 0 these dialogs return from SetPropertyValue and EventHandlerMapping.
        /// </summary>
        S_OK = 0
    }
}

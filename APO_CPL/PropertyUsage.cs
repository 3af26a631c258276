namespace APO_CPL
{
    /// <summary>
    /// Key of a page's m_PropertySet entry
    /// </summary>
    public enum PropertyUsage
    {
        /// <summary>
        /// The plugin constructors add keys 0, 1, 2 and so on, with no gaps.
        /// </summary>
        GET_DEFAULT_UI_VALUE = 0                                    // the profile code reads m_PropertySet[0 .. Count-1]
    }
}

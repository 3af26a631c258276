namespace APO_CPL
{
    /// <summary>
    /// Event that a page's GetUIValue receives as second argument
    /// </summary>
    public enum EDataUpdatedEvent
    {
        /// <summary>
        /// Same value as CB_COMPONENTTYPE_MANUAL, so the two compare equal.
        /// </summary>
        Value_Changed = -1                                          // App shows the page: GetUIValue(null, -1); apoSpeakerSetting resets its speaker test on -1
    }
}

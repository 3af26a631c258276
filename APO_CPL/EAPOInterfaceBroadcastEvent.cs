namespace APO_CPL
{
    /// <summary>
    /// Component type that App.UIUpdate passes to the shown page as GetUIValue's first argument
    /// </summary>
    public enum EAPOInterfaceBroadcastEvent
    {
        /// <summary>
        /// Tied to the constant, so changing CB_COMPONENTTYPE_PLAYWAVE_COMPLETE also changes STOP.
        /// </summary>
        STOP = GlobalClass.CB_COMPONENTTYPE_PLAYWAVE_COMPLETE       // test sound played to its end (apoSpeakerSetting compares 8)
    }
}

namespace APO_CPL
{
    /// <summary>
    /// Column of IAPOInterface.EnablePropertyName: {property, status icon}
    /// </summary>
    public enum eEnableProperty
    {
        /// <summary>
        /// Column 0 holds the Enable_* property name, and column 1 holds its status icon key.
        /// </summary>
        ENABLE_PROPERTY_NAME = 0
    }

    /// <summary>
    /// Value of an Enable_* property
    /// </summary>
    public enum eEnableValue : uint
    {
        ENABLE_EFFECT = 1
    }
}

/*
 * Delegate taking a DEVICEINFO, property name, value and extra data array, returning int.
 */
namespace APO_CPL
{
    public delegate int pSetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object Value, object[] ExtraData);
}

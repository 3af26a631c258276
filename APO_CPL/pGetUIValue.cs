/*
 * Delegate taking two untyped object arguments and returning no value.
 */
namespace APO_CPL
{
    public delegate void pGetUIValue(object ComponentType, object EventId);
}

/*
 * Delegate type for a parameterless void method.
 */
namespace APO_CPL
{
    public delegate void pRemoveAllUIComponentFromVistualTree();
}

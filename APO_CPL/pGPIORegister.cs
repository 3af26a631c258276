/*
 * Delegate type for a callback with no parameters and no result.
 */
namespace APO_CPL
{
    public delegate void pGPIORegister();
}

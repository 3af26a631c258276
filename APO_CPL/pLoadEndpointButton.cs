/*
 * Delegate type for a void callback that takes no arguments at all.
 */
namespace APO_CPL
{
    public delegate void pLoadEndpointButton();
}

/*
 * Delegate type for a callback taking nothing and returning void.
 */
namespace APO_CPL
{
    public delegate void pModifyProfileImagePath();
}

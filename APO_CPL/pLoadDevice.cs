/*
 * Delegate type for a parameterless callback that yields an int result.
 */
namespace APO_CPL
{
    public delegate int pLoadDevice();
}

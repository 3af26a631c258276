/*
 * Delegate type for a no-argument method that returns nothing to callers.
 */
namespace APO_CPL
{
    public delegate void pLoadPageContent();
}

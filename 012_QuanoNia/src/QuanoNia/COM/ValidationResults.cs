/*
 * COM-visible validation outcomes, numbered from zero in declaration order: pass 0, fail 1,
 * pending 2.
 */
namespace QuanoNia.COM
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum ValidationResults
    {
        pass,
        fail,
        pending
    }
}

/*
 * Declares two shared delegate types: a parameterless callback and a single-string callback.
 */
namespace PelveRix
{
    public static class DelegateUtils
    {
        public delegate void NoParameter();
        public delegate void StringParameter(string stringValue);
    }
}

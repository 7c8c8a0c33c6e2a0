// Stand-in for the client side of the Strategy Network's sign-in service
// (com.quadaro.services.security.client), which the service clients in 003 call. It signs no one
// in and holds no credentials: each channel client keeps the endpoint its configuration gives it.
using System.ServiceModel;

namespace com.quadaro.services.security.client
{
    /// <summary>
    /// The sign-in session of one platform session.
    /// </summary>
    public class Session
    {
    }

    public static class Proxy<T> where T : class
    {
        /// <summary>
        /// Would attach the session's sign-in to the client's calls; here it leaves the client as
        /// it is.
        /// </summary>
        public static void Configure(ClientBase<T> client, Session session)
        {
        }
    }
}

using com.quadaro.services.security.client;

namespace com.quadaro.strategynetwork.proxies
{
    /// <summary>
    /// The base of the wrappers around the generated Strategy Network clients: one wrapper per FDCN
    /// id (the platform session), holding the sign-in session that configures each channel client.
    /// </summary>
    public abstract class BaseClient
    {
        protected BaseClient(int FDCNID)
        {
            this.FDCNID = FDCNID;
            Session = new Session();
        }

        public int FDCNID { get; private set; }

        public Session Session { get; private set; }

        /// <summary>
        /// Called before a failed call is retried. The wrapper holds nothing beyond its session,
        /// which the new wrapper opens again, so the derived classes only drop their cached wrapper.
        /// </summary>
        protected virtual void resetInstance(int fdcnid)
        {
        }
    }
}

/*
 * Keeps the scheduler's timer in step with the application's session and feed state. It subscribes
 * to both events at construction, stops the scheduler on each session change and restarts it for a
 * positive session ID. A feed that reaches the connected state is treated as a session change for
 * the current session.
 */
using System;
using System.Security.Principal;
using ElveRix.applications;
using System.Threading;
using BribeRo.commonutils;
using com.quadaro.commons;
using System.Diagnostics;
using BribeRo.datacontracts.enumerations;

namespace ElveRix
{
    public class OperationsManager
    {
        #region Protected Members
        protected ApplicationSingleton app;
        #endregion Protected Members

        public OperationsManager()
        {

            try
            {
                app = ApplicationSingleton.Instance;
                // If the singleton or a subscription fails, the error is only logged and the
                // manager runs without those handlers.
                app.SessionChanged +=new ApplicationSingleton.OnSessionChanged(app_SessionChanged);
                app.FeedStatusChanged += new ApplicationSingleton.OnFeedStatusChanged(app_FeedStatusChanged);
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error creating operation manager", ex);
                Trace.TraceError("Error creating operation manager", ex, this);
            }
        }

       

        public Scheduler scheduler = new Scheduler();

        public void StartScheduler()
        {
            scheduler.Start();
        }

        private void app_SessionChanged(int sessionID)
        {
            // Serializes session and feed handling so that two events cannot interleave their stop
            // and start pairs.
            lock (lockSessionChanged)
            {
                if (scheduler != null)
                {
                    Log4NetHelper.LogInstance.Debug("Stopping the scheduler due session change " + sessionID);
                    // Stop runs before Start because Scheduler.Start builds a new timer each time
                    // and does not dispose an earlier one.
                    scheduler.Stop();
                }

                if (sessionID > 0)
                {
                    if (scheduler != null)
                    {
                        Log4NetHelper.LogInstance.Debug("Starting the scheduler due session change " + sessionID);
                        scheduler.Start();
                    }
                }
            }
        }

        private object lockSessionChanged=new object ();
        private void app_FeedStatusChanged(int feedStatus)
        {
            // After a 500 ms pause the current session is replayed through app_SessionChanged, so
            // a reconnect restarts the timer and, through StartTimer, runs a check at once.
            if (feedStatus == (int)EFeedStatus.FEED_STATUS_CONNECTED)
            {
                Thread.Sleep(500);
                Log4NetHelper.LogInstance.Info("Feed Status changed on the operation manager " + feedStatus);
                app_SessionChanged(ApplicationSingleton.Instance.getSessionID());
            }

        }
    }
}

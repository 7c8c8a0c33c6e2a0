using System;
using System.Timers;

namespace PelveRix
{
    /// <summary>
    /// Runs one delegate once after a delay; calling Delay again before it fires cancels the
    /// earlier pending call.
    /// </summary>
    public class DelayedDelegateEvent
    {
        private Delegate targetDelegate;
        private object[] parameters;
        private System.Timers.Timer timerForDelayedEvent;
        private bool useMilliseconds = false;

        public DelayedDelegateEvent()
        {
        }

        public DelayedDelegateEvent(bool milliseconds)
        {
            useMilliseconds = milliseconds;
        }

        public Delegate Target
        {
            get
            {
                return targetDelegate;
            }
            set
            {
                targetDelegate = value;
            }
        }

        public bool Waiting
        {
            get
            {
                // True from Delay until the timer fires or Reset runs.
                return timerForDelayedEvent != null;
            }
        }

        public bool UseMilliseconds
        {
            get
            {
                return useMilliseconds;
            }
            set
            {
                useMilliseconds = value;
            }
        }

        public object[] Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        public void Delay(string eventName, int seconds)
        {
            //only allow one delayed event at a time
            if (timerForDelayedEvent != null)
                Reset();

            if (timerForDelayedEvent == null)
            {
                timerForDelayedEvent = new System.Timers.Timer();
                if (useMilliseconds)
                {
                    timerForDelayedEvent.Interval = seconds;
                }
                else
                {
                    // With useMilliseconds false, 5 becomes an interval of 5000 ms.
                    timerForDelayedEvent.Interval = seconds * 1000;//convert the seconds to milliseconds
                }
                timerForDelayedEvent.Elapsed += new ElapsedEventHandler(this.AsyncTimerHandler);
                // AutoReset false makes the timer fire only once.
                timerForDelayedEvent.AutoReset = false;
                timerForDelayedEvent.Start();
            }
        }

        public void Reset()
        {
            if (timerForDelayedEvent != null)
            {
                timerForDelayedEvent.Stop();
                timerForDelayedEvent.Elapsed -= new ElapsedEventHandler(AsyncTimerHandler);
                timerForDelayedEvent.Close();
                timerForDelayedEvent = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, not the caller's. Reset comes first so Waiting is false
        /// and Delay can start a new timer while Target runs. A timer that Delay or Reset has
        /// since replaced or stopped was cancelled, so it neither resets the new one nor runs.
        /// </summary>
        public void AsyncTimerHandler(Object sender, System.Timers.ElapsedEventArgs e)
        {
            if (sender != timerForDelayedEvent)
                return;
            Reset();
            // Target must be set and Parameters must match its signature, or DynamicInvoke throws
            // on the timer thread.
            Target.DynamicInvoke(Parameters);
        }
    }
}

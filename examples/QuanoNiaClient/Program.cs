using System;
using System.Threading;
using QuanoNia.Client;
using QuanoNia.COM;

namespace QuanoNiaClient
{
    /// <summary>
    /// Does the platform's native program's part with QuanoNia.Client.Application (created here as
    /// a .NET object): load the current session, list its items and their versions, disconnect.
    /// It needs the agent (QuanoNiaForms.exe in the install folder's Program folder) and Windows'
    /// named pipes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application application = new Application();
            ManualResetEvent initialized = new ManualResetEvent(false);
            application.SessionInitialized += () => initialized.Set();
            application.LoadCurrentSession();

            ISession session = application.Session;
            if (!session.IsInitialized)
                initialized.WaitOne(TimeSpan.FromSeconds(30));
            Console.WriteLine("Session " + session.ID + ": " + application.Status + ", feed " + application.FeedStatus);

            IVector items = session.Vector;
            for (int i = 0; i < items.Count; i++)
            {
                Item item = (Item)items.GetAt(i);
                Console.WriteLine(item.Name + " (" + item.Status + ")");
                for (int j = 0; j < item.Vector.Count; j++)
                {
                    IVersion version = (IVersion)item.Vector.GetAt(j);
                    Console.WriteLine("  " + version.Name + ": " + version.Status + ", expires " + version.Expiration.ToShortDateString());
                }
            }

            application.Disconnect();
        }
    }
}

using System;
using System.Windows.Forms;
using BribeRo.commonutils;
using ElveRix;

namespace TelraRo
{
    /// <summary>
    /// The agent's start: log4net from its own config file, the operations manager that the tray
    /// form reads, the three services for the platform's programs, then the hidden tray form until
    /// it closes.
    /// </summary>
    static class Program
    {
        public static OperationsManager manager;

        [STAThread]
        static void Main()
        {
            CommonUtils.configureLog4Net("log4net.config");
            manager = new OperationsManager();
            ServicesLoader.Init();
            try
            {
                Application.EnableVisualStyles();
                Application.Run(new TalsaNia.MainForm());
            }
            finally
            {
                ServicesLoader.CloseAll();
            }
        }
    }
}

// Example: the host's part for the start page (018 ZaltaVex), a window that shows StartControl.
// WPF builds here but runs on Windows only.
using System;
using System.Windows;
using ZaltaVex;

namespace StartPageHost
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var window = new Window { Title = "Start Page", Width = 1024, Height = 768, Content = new StartControl() };
            new Application().Run(window);
        }
    }
}

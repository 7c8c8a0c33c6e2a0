using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZaltaVex
{
    /// <summary>
    /// The first-time-user video choices on the start page. StartControl hands in its "move out"
    /// storyboard and plays the chosen video in its Screen player.
    /// </summary>
    public partial class GettingStartedMain : UserControl
    {
        public Storyboard StoryboardMoveOut { get; set; }

        public event Action ShowWelcomeVideo;
        public event Action ShowPlatformTourVideo;

        public GettingStartedMain()
        {
            InitializeComponent();
        }

        private void welcomeVideo_Click(object sender, RoutedEventArgs e)
        {
            StoryboardMoveOut?.Begin();
            ShowWelcomeVideo?.Invoke();
        }

        private void platformTourVideo_Click(object sender, RoutedEventArgs e)
        {
            StoryboardMoveOut?.Begin();
            ShowPlatformTourVideo?.Invoke();
        }
    }
}

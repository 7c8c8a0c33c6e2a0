/*
 * Start page code-behind that plays two introductory videos in the Screen player, closes that
 * player, and opens help resources outside the application. The constructor subscribes to events
 * raised by the Screen and gettingStartedMain elements. On Loaded, it passes the "move out"
 * storyboard from resources to gettingStartedMain. A video request reloads the player's source
 * only when it differs from the requested address and then plays. Closing pauses the player and
 * starts a storyboard. Each helper button handler launches the address held by its matching
 * element through Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Media.Effects;


namespace ZaltaVex
{
    public partial class StartControl : UserControl
    {
        public StartControl()
        {
            // InitializeComponent has to run first because it assigns the named elements Screen
            // and gettingStartedMain that the subscriptions below use.
            InitializeComponent();
            Loaded +=new RoutedEventHandler(StartControl_Loaded);
            Screen.CloseMediaPlayer += OnCloseMediaPlayer;
            gettingStartedMain.ShowWelcomeVideo += OnShowWelcomeVideoHandler;
            gettingStartedMain.ShowPlatformTourVideo += OnShowPlatformTourVideoHandler;
        }

        //initialize Storyboards
        protected void StartControl_Loaded(object sender, RoutedEventArgs e)
        {
        
            // The lookup key contains a space and must match the resource's key exactly.
            Storyboard moveOut = (Storyboard)FindResource("move out");
            if (moveOut != null)
            {
                // gettingStartedMain only keeps this storyboard for its own use; it is not started
                // here.
                this.gettingStartedMain.StoryboardMoveOut = moveOut;
            }
           
        }
       
        #region Close_Video/show/Event Handlers
        /// <summary>
        /// Runs when Screen raises CloseMediaPlayer. It pauses playback first, then begins the
        /// storyboard held by Screen_Mover_Copy1_BeginStoryboard.
        /// </summary>
        public void OnCloseMediaPlayer()
        {
            try
            {
            this.Screen.Pause();
            this.Screen_Mover_Copy1_BeginStoryboard.Storyboard.Begin();
            }
            catch (Exception ex)
            {
                // Any error from pausing or starting the storyboard is shown to the user in a
                // message box instead of leaving the event handler.
                MessageBox.Show(ex.Message, "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// Handles gettingStartedMain's ShowWelcomeVideo event by loading the welcome address into
        /// Screen if needed, then playing.
        /// </summary>
        public void OnShowWelcomeVideoHandler()
        {
            Uri welcomeVideoUri = new Uri("mms://203.0.113.51/FTU_Step1");
             // Uri's != compares values, so a repeat request for the video already loaded skips
             // reloading it. The null test covers the first request, when no source is set yet.
             if (this.Screen.mediaElementContent.Source == null || this.Screen.mediaElementContent.Source != welcomeVideoUri)
                    {
                        try
                        {

                            this.Screen.UpdateMediaSource(welcomeVideoUri);

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Hand);
                        }             

                    }
             
             // Play runs whether or not the source changed and even if the update threw, so a
             // repeat request plays the source that is already loaded.
             this.Screen.Play();

        }

        /// <summary>
        /// Same steps as the welcome handler with a different address, triggered by
        /// gettingStartedMain's ShowPlatformTourVideo event.
        /// </summary>
        public void OnShowPlatformTourVideoHandler()
        {
            Uri platformTourVideoUri = new Uri("mms://203.0.113.51/FTU_Step2");
            if (this.Screen.mediaElementContent.Source == null || this.Screen.mediaElementContent.Source != platformTourVideoUri)
            {
                try
                {

                    this.Screen.UpdateMediaSource(platformTourVideoUri);

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }

            }

            this.Screen.Play();

        }



        #endregion

        #region Right side helper button methods

        /// <summary>
        /// Each handler in this region opens the NavigateUri of the element sharing its name,
        /// converted to a string and passed to Process.Start. Unlike the video handlers, none
        /// catches exceptions, so a null NavigateUri or a failed launch propagates to the caller.
        /// </summary>
        private void tutorials_Click(object sender, RoutedEventArgs e)
        {
       
           Process.Start(new ProcessStartInfo(this.tutorials.NavigateUri.ToString()));
         

        }
        private void quicktips_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.quicktips.NavigateUri.ToString()));
          


        }

        private void gettingstarted_Click(object sender, RoutedEventArgs e)
        {
      
           Process.Start(new ProcessStartInfo(this.gettingstarted.NavigateUri.ToString()));
         

        }

        private void specialevent_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.specialevent.NavigateUri.ToString()));
        


        }





        private void training_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.training.NavigateUri.ToString()));


        }

        private void books_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.books.NavigateUri.ToString()));
         

        }







        private void support_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.support.NavigateUri.ToString()));
        

        }




        private void forums_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.forums.NavigateUri.ToString()));
         

        }




        private void wiki_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.wiki.NavigateUri.ToString()));
       

        }


     


        private void topaccountquestions_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.topaccountquestions.NavigateUri.ToString()));
         

        }

        private void topplatformquestions_Click(object sender, RoutedEventArgs e)
        {

           Process.Start(new ProcessStartInfo(this.topplatformquestions.NavigateUri.ToString()));
       

        }





        private void help_Click(object sender, RoutedEventArgs e)
        {

            Process.Start(new ProcessStartInfo(this.help.NavigateUri.ToString()));

        }

        /// <summary>
        /// Takes MouseButtonEventArgs, so it is attached to a mouse-button event rather than a
        /// Click. Its address is fixed here instead of being read from an element.
        /// </summary>
        private void whatsnew_Click(object sender, MouseButtonEventArgs e)
        {

            Uri whatsNewUri = new Uri("https://www.vendor.example/support/whats_new");

            Process.Start(new ProcessStartInfo(whatsNewUri.ToString()));
        }

        #endregion

    }
}

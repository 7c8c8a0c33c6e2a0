/*
 * A WPF control that plays one video in mediaElementContent, with play and pause buttons, a
 * position slider, a volume slider and a close button. Once the control has loaded, InitControls
 * finds the buttons and sliders by name among the toolbar's children. A half-second
 * DispatcherTimer runs only while playing and moves the position slider to follow playback.
 * Seeking goes the other way, from the slider to the media, and the dragStarted flag keeps the two
 * directions from fighting. The close button raises CloseMediaPlayer to whoever subscribed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;

namespace ZaltaVex
{
	/// <summary>
	/// Interaction logic for Screen.xaml
	/// </summary>
	public partial class TSMediaPlayer : UserControl
	{
		/// <summary>
		/// These must equal the Name values of the toolbar's children, because InitControls matches
		/// them exactly.
		/// </summary>
		private const string STR_Play_media_button = "play_media_button";
		private const string STR_Pause_media_button = "pause_media_button";
		private const string STR_Video_slider = "video_slider";
		private const string STR_Volume_slider = "volume_slider";
		
		/// <summary>
		/// Started by Play and stopped by Pause and Stop, so OnUpdateUI only runs during playback.
		/// </summary>
		protected DispatcherTimer timeLine = new DispatcherTimer();
		
		/// <summary>
		/// TogglePlayPause uses this to pick the action; it becomes true only after Play succeeds.
		/// </summary>
		private bool playingVideo {get; set;}
		
		/// <summary>
		/// These stay null until InitControls finds them, so every use is null-checked.
		/// </summary>
		private Button playButton;
		private Button pauseButton;
		
		private Slider videoSlider;
		private Slider volumeSlider;
		/// <summary>
		/// NaturalDuration only carries a TimeSpan once media is open, so position math is skipped
		/// until MediaOpened sets this.
		/// </summary>
		private bool mediaOpened;
		/// <summary>
		/// True from DragStarted to DragCompleted; while set, timer ticks and LostMouseCapture
		/// leave the media position alone.
		/// </summary>
		private bool dragStarted;

		public delegate void CloseMediaPlayerHandler();
		private CloseMediaPlayerHandler closeMediaPlayer;
		/// <summary>
		/// The accessors forward to the private delegate that Close_Button_Click invokes.
		/// </summary>
		public event CloseMediaPlayerHandler CloseMediaPlayer
		{
		   add
		   {
			   closeMediaPlayer += value;  
		   }
		   remove
		   {
			  closeMediaPlayer -= value;  
		   }
		}
		public TSMediaPlayer()
		{
			this.InitializeComponent();
			// The playback timer moves the position slider while a video plays.
			timeLine.Interval = TimeSpan.FromMilliseconds(500);
			timeLine.Tick += OnUpdateUI;
			// The toolbar's visual children are looked up only after the control has loaded.
			Loaded += TSMediaPlayer_Loaded;
		}
		
		protected void TSMediaPlayer_Loaded(object sender, RoutedEventArgs e)
		{
			InitControls();
		}
		
		public void UpdateMediaSource( Uri videoUri )
		{
			// Clearing the flag first keeps slider code off the old duration until the new media
			// opens.
			mediaOpened = false;
			mediaElementContent.Source = videoUri;
		}
		
		public void TogglePlayPause()
		{
			if(!playingVideo)
				Play();
			else
				Pause();
		}
		
		public void Pause()
		{
			this.mediaElementContent.Pause();
			this.playingVideo = false;
			timeLine.Stop();
			
			if( playButton != null )
				playButton.Visibility = Visibility.Visible;
			
			if( pauseButton != null )
				pauseButton.Visibility = Visibility.Hidden;
		}
		
		public void Play()
		{
			try
			{
				this.mediaElementContent.Play();
			}
			catch( Exception ex )
			{
				// On failure, state, timer and buttons are left as they were.
				MessageBox.Show( ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
				return;
			}
			
			playingVideo = true;
			timeLine.Start();
			
			if( playButton != null )
				playButton.Visibility = Visibility.Hidden;
			
			if( pauseButton != null )
				pauseButton.Visibility = Visibility.Visible;
		}
		
		public void Stop()
		{
			this.mediaElementContent.Stop();
			this.playingVideo = false;
			timeLine.Stop();
			
			if( playButton != null )
				playButton.Visibility = Visibility.Visible;
			
			if( pauseButton != null )
				pauseButton.Visibility = Visibility.Hidden;

			// Stop also rewinds, so the slider goes back to the start.
			if (videoSlider != null)
			 videoSlider.Value = 0;
		}
		
		private void UpdateMediaPosition(double value)
		{
			if(mediaOpened)
			{
				double duration = mediaElementContent.NaturalDuration.TimeSpan.TotalSeconds;
				// The slider value is a fraction of the duration times 10; for example, 2.5 on a
				// 120 s video gives 0.25 × 120 = 30 s.
				double positionInSeconds = (value / 10.0) * duration;
				TimeSpan positionTimeSpan = TimeSpan.FromSeconds( positionInSeconds );
				mediaElementContent.Position = positionTimeSpan;
			}
		}
		
		private void UpdateVideoSliderPosition( TimeSpan position )
		{
			if( videoSlider != null && mediaOpened )
			{
				double durationInSec = mediaElementContent.NaturalDuration.TimeSpan.TotalSeconds;
				double positionInSec = mediaElementContent.Position.TotalSeconds;
				// This is the inverse mapping: 30 s of 120 s gives 2.5.
				videoSlider.Value = positionInSec / durationInSec * 10;
			}
		}
		
		private void UpdateMediaVolume(double value)
		{
			// The slider value is passed unchanged to MediaElement.Volume, whose range is 0 to 1.
			mediaElementContent.Volume = value;
		}
		
		private void play_media_button_Click(object sender, RoutedEventArgs e)
		{
			TogglePlayPause();
		}

		/// <summary>
		/// Both buttons toggle, and Play and Pause keep only one of them visible.
		/// </summary>
		private void pause_media_button_Click(object sender, RoutedEventArgs e)
		{
			TogglePlayPause();
		}
		
		private void Close_Button_Click(object sender, RoutedEventArgs e)
		{
			// Post event to go back to home screen.
			if (closeMediaPlayer != null)
			{
				// With no subscribers, clicking does nothing.
				closeMediaPlayer();
			}
		}
		
		private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
		{
			// At the end, the player rewinds and shows the play button again.
			Stop();
		}
		
		private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
		{
			mediaOpened = true;
			if (videoSlider != null)
				videoSlider.Value = 0;
		}
		
		protected void InitControls()
		{
			try
			{
				// Any failure here is shown in a message box, and the controls stay null.
				DependencyObject barObject = VisualTreeHelper.GetChild( toolBar1, 0 );
				int buttonSliderCount = VisualTreeHelper.GetChildrenCount( barObject );
				for( int i = 0; i < buttonSliderCount; ++i )
				{
					object item = VisualTreeHelper.GetChild( barObject, i );
					
					if( item is Button )
					{
						Button buttonItem = (Button)item;
						// Names are compared exactly, and a later match replaces an earlier one.
						if( buttonItem.Name == STR_Play_media_button )
						{
							playButton = buttonItem;
						}
						else if( buttonItem.Name == STR_Pause_media_button )
							pauseButton = buttonItem;
					}
					else if( item is Slider )
					{
						Slider sliderItem = (Slider)item;
						if( sliderItem.Name == STR_Video_slider )
						{
							videoSlider = sliderItem;
						}
						else if( sliderItem.Name == STR_Volume_slider )
						{
							volumeSlider = sliderItem;
						}
					}
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.ToString(), "Message", MessageBoxButton.OK, MessageBoxImage.Error );
			}
		}
		
		private void mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
		{
			MessageBox.Show( e.ErrorException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
			// Resets the buttons, the timer and the slider after the error message.
			Stop();
		}
		
		private void video_slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
		{
			// Seeks once on release, then lets timer updates resume.
			UpdateMediaPosition( videoSlider.Value );
			dragStarted = false;
		}

		private void video_slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
		{
			dragStarted = true;
		}
		
		private void video_slider_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if(!dragStarted)
			{
				// Outside a thumb drag, losing capture applies the slider value as a seek.
				UpdateMediaPosition( videoSlider.Value );
			}
		}
		
		private void volume_slider_ValueChanged(object sender, RoutedEventArgs e)
		{
			UpdateMediaVolume( volumeSlider.Value );
		}

		public void OnUpdateUI(object source, EventArgs e)
		{
			// Skipped while dragging so the thumb isn't pulled back.
			if(!dragStarted)
				UpdateVideoSliderPosition( mediaElementContent.Position );
		}
	}
}

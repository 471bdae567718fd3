/*
 * Runs a phone camera page that takes a series of photos on a timer: a one-second DispatcherTimer
 * counts down the configured interval, captures an image when the count reaches zero, and repeats
 * until the configured shot count is used up. The application bar's start, stop and settings
 * buttons and the hardware shutter key drive a run; BeginAction starts a run or toggles pause,
 * timer_Tick counts and captures, and DoReapeat rearms the countdown or ends the run. The camera
 * is created and hooked in OnNavigatedTo and released in OnNavigatingFrom or gracefullShutdown,
 * and its events save each image to the camera roll and to isolated storage. GetSettings reloads
 * the interval, shot count and target resolution from AppSettings and runs before each fresh run.
 * In trial mode, starting is refused once TrialCount reaches zero.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Devices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Windows.Resources;


namespace ShutterTimer
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stays null when the device reports no supported camera, because only OnNavigatedTo
        /// assigns it; code guarded by cam != null then does nothing.
        /// </summary>
        PhotoCamera cam;
        DispatcherTimer timer;
        /// <summary>
        /// Counts captures in the current run: reset to 0 on a fresh start and incremented just
        /// before each CaptureImage, so the first image is named "1.jpg" and the final message
        /// reports the number taken.
        /// </summary>
        int savedCounter = 0;
        /// <summary>
        /// Filled with the camera's resolutions in cam_Initialized; it is public and static so
        /// other code can read the list without a reference to this page.
        /// </summary>
        public static IEnumerable<Size> settingsSize;
        /// <summary>
        /// True while a run is active, which makes the start button act as pause and resume and
        /// keeps the shutter key from starting a second run.
        /// </summary>
        bool pauseEnable = false;
        bool paused = false;
        MediaLibrary library = new MediaLibrary();
        AppSettings settings = new AppSettings();
        SoundEffect shutterSound;
        SoundEffect beep;
        /// <summary>
        /// Seconds left in the current interval, decremented once per tick; at 0 a picture is
        /// taken, and below 0 the timer stops.
        /// </summary>
        int CountDown;
        /// <summary>
        /// Shots still to take in this run; reaching 0 after a capture ends the run in DoReapeat.
        /// </summary>
        int repeater;
        /// <summary>
        /// Set false just before CaptureImage and back to true in cam_CaptureCompleted.
        /// </summary>
        bool readyToTakePicture = true;
        /// <summary>
        /// Target resolution parsed from the settings string by GetSettings and matched against the
        /// camera's list in cam_Initialized; it stays 0 by 0 until a camera exists and a resolution
        /// is set.
        /// </summary>
        Size resSize;
        /// <summary>
        /// A looped instance of the beep, used for the fast countdown near the end of an interval;
        /// because it loops, every path that stops or pauses a run has to stop it explicitly.
        /// </summary>
        SoundEffectInstance rapidBeepInstance;
        ApplicationBarIconButton btnStart;
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Builds the application bar in code so btnStart can be kept in a field and have its
            // icon and text swapped between start and pause.
            ApplicationBar = new ApplicationBar();
            ApplicationBar.Mode = ApplicationBarMode.Default;
            ApplicationBar.IsVisible = true;
            ApplicationBar.IsMenuEnabled = true;
            ApplicationBarIconButton btnSetting = new ApplicationBarIconButton();
            btnSetting.Text = "设置";
            btnSetting.IconUri = new Uri("/Images/appbar.settings.png",UriKind.Relative);
            btnSetting.Click += new EventHandler(btnSettings_Click);
            this.ApplicationBar.Buttons.Add(btnSetting);
            //start            
            btnStart = new ApplicationBarIconButton();
            btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
            btnStart.Text = "开始";
            btnStart.Click += new EventHandler(btnStart_Click);
            this.ApplicationBar.Buttons.Add(btnStart);
            //Stop
            ApplicationBarIconButton btnStop = new ApplicationBarIconButton(new Uri("/images/stop.png", UriKind.Relative));
            btnStop.Text = "停止/重置";
            btnStop.Click += new EventHandler(btnStop_Click);
            this.ApplicationBar.Buttons.Add(btnStop);

            // Both sounds are read from package resources and decoded once here, so every tick can
            // play them without reloading.
            var resourceStreamShutter = Application.GetResourceStream(new Uri("Audio/Shutter.wav", UriKind.Relative));
            var resourceStreamBeep = Application.GetResourceStream(new Uri("Audio/beep.wav", UriKind.Relative));

            GrdSummary.Visibility = System.Windows.Visibility.Collapsed;
            txtSummary.Text = "";

            shutterSound = SoundEffect.FromStream(resourceStreamShutter.Stream);
            beep = SoundEffect.FromStream(resourceStreamBeep.Stream);

            //With the SoundEffect class created, we can create an instance
            rapidBeepInstance = beep.CreateInstance();

            //Ready to play
            rapidBeepInstance.IsLooped = true;

            //Important call to sync with parent thread & stop XNA from throwing an Exception
            FrameworkDispatcher.Update();
            // Each tick is one second of countdown, so CountDown is measured in seconds.
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(1.0);
            txtRemaining.Text = "";
            txtTimer.Text = "";
            // Loads CountDown and repeater so the page has values before the first run; resSize is
            // skipped here because cam is still null.
            GetSettings();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Stopping resets the run completely: GetSettings reloads CountDown and repeater to
            // their configured values, and clearing pauseEnable makes the next start a fresh run
            // rather than a resume.
            timer.Stop();
            GetSettings();
            GrdRepeat.Visibility = System.Windows.Visibility.Collapsed;
            GrdTimer.Visibility = System.Windows.Visibility.Collapsed;
            txtTimer.Text = "";
            txtRemaining.Text = "";
            pauseEnable = false;
            btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
            btnStart.Text = "开始";
            pauseEnable = false;
            txtSummary.Text = "";
            GrdSummary.Visibility = System.Windows.Visibility.Collapsed;
            // The looped fast beep keeps playing until stopped explicitly, so it is stopped here
            // if a countdown was near its end.
            if (rapidBeepInstance.State == SoundState.Playing)
            {
                rapidBeepInstance.Stop();
            }
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled; //恢复锁屏...
        }

        void ProgressMethod()
        {

        }

        private void BeginAction()
        {
            // Screen lock is turned off only when the setting asks for it; every path that ends a
            // run turns it back on.
            if (settings.CheckBoxDisableLock == true)
            {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled; //屏蔽锁屏...
            }
            else
            {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled; //恢复锁屏...
            }
            try
            {


                // Three cases: with no active run it starts a fresh one; with an active run it
                // pauses or resumes by stopping or restarting the timer, keeping CountDown and
                // repeater so a resume continues from the same second and shot.
                if (pauseEnable == true)
                {
                    if (paused == false)
                    {
                        // Pausing only stops ticks; a capture already in progress still completes
                        // through cam_CaptureCompleted.
                        timer.Stop();
                        paused = true;
                        btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
                        btnStart.Text = "开始";
                        txtSummary.Text = "暂停";
                        GrdSummary.Visibility = System.Windows.Visibility.Visible;

                        if (rapidBeepInstance.State == SoundState.Playing)
                        {
                            rapidBeepInstance.Stop();
                        }
                        // stop
                    }
                    else
                    {
                        timer.Start();
                        GrdSummary.Visibility = System.Windows.Visibility.Collapsed;
                        paused = false;
                        btnStart.IconUri = new Uri("/images/pause.png", UriKind.Relative);
                        btnStart.Text = "暂停";
                        txtSummary.Text = "";
                        //Start
                    }
                }
                else
                {
                    // A fresh run reloads the settings and resets the file counter, so image names
                    // start at "1.jpg" again and FileMode.Create replaces isolated storage copies
                    // from earlier runs.
                    GetSettings();
                    savedCounter = 0;
                    paused = false;
                    timer.Start();
                    GrdRepeat.Visibility = System.Windows.Visibility.Visible;
                    GrdTimer.Visibility = System.Windows.Visibility.Visible;
                    // int.Parse throws on a non-numeric setting; the catch below then calls
                    // gracefullShutdown.
                    txtRemaining.Text = string.Format("拍摄 {0}",int.Parse(settings.RepeatSetting));
                    pauseEnable = true;
                    btnStart.IconUri = new Uri("/images/pause.png", UriKind.Relative);
                    btnStart.Text = "暂停";
                }
            }
            catch (Exception)
            {
                gracefullShutdown();
                
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {

            // In trial mode with no captures left, the start is refused: the shutter key handler
            // is removed, a message is shown and the settings page opens at its about item.
            if ((Application.Current as App).IsTrial == true && settings.TrialCount == 0)
            {
                Microsoft.Devices.CameraButtons.ShutterKeyPressed -= new EventHandler(OnButtonFullPress);
                MessageBox.Show("您的试用版期限已满,请购买完全版.");
                NavigationService.Navigate(new Uri("/Settings.xaml?parameter=AboutItem", UriKind.Relative));
                return;
            }
            GrdTimer.Visibility = System.Windows.Visibility.Visible;
            GrdRepeat.Visibility = System.Windows.Visibility.Visible;
            BeginAction();
        }

        /// <summary>
        /// The timer is stopped before leaving; OnNavigatingFrom then resets the rest of the run
        /// state.
        /// </summary>
        void btnSettings_Click(object sender, EventArgs e)
        {
            timer.Stop();
            GetSettings();
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }

        private void GetSettings()
        {
            try
            {
                // Both values are parsed as long first so a very large entry is clamped to 84600
                // instead of overflowing int.Parse; a non-numeric entry throws and ends in
                // gracefullShutdown.
                if ((long.Parse(settings.TimerSetting) > 84600))
                {
                    CountDown = 84600;
                }
                else
                {
                    CountDown = int.Parse(settings.TimerSetting);              
                }
                if (long.Parse(settings.RepeatSetting) > 84600)
                {
                    repeater = 84600;
                }
                else
                {
                    repeater = int.Parse(settings.RepeatSetting);
                }


                // The resolution is parsed only once a camera exists and a value is set. For a
                // value such as "5M(2592x1944)", splitting on 'M' gives "(2592x1944)", splitting
                // that on 'x' gives "(2592" and "1944)", and removing the parentheses gives a
                // width of 2592 and a height of 1944.
                if (cam != null && settings.ResSetting != "")
                {
                    
                    String[] splitResolutionSetting = settings.ResSetting.Split('M');
                    String[] splitResString = splitResolutionSetting[1].Split('x');
                    resSize = new Size(Double.Parse(splitResString[0].Replace("(", string.Empty)), Double.Parse(splitResString[1].Replace(")", string.Empty)));
                }
            }
            catch
            {
                gracefullShutdown();
            }
        }

        #region 关于方向,焦点,图像 等等

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
#pragma warning disable 618
            // The camera and its event handlers are set up only when a primary or front camera is
            // supported; otherwise cam stays null and the shutter key handlers are not attached.
            if (Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.Primary) == true || Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.FrontFacing) == true)
            {
                if (Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.FrontFacing) == true)
                {
                    cam = new Microsoft.Devices.PhotoCamera(CameraType.Primary);
                }
                cam = new Microsoft.Devices.PhotoCamera(CameraType.Primary);
#pragma warning restore 618
                // Applies the current page orientation to the viewfinder before it shows the
                // camera image.
                setOrientation(base.Orientation);

                // Event Listeners

                //Because cameras take time to initialize and to capture, camera operations are all asynchronous. To learn when camera initialization or capture has completed, add handlers to the Initialized and CaptureCompleted event.
                cam.Initialized += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_Initialized);
                cam.CaptureCompleted += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                cam.CaptureImageAvailable += new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureImageAvailable);
                cam.CaptureThumbnailAvailable += new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureThumbnailAvailable);
                cam.CaptureStarted +=new EventHandler(cam_CaptureStarted);
                // The shutter key handlers are static events, attached on each visit and detached
                // in OnNavigatingFrom so they are not attached twice.
                Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed += new EventHandler(OnButtonHalfPress);
                Microsoft.Devices.CameraButtons.ShutterKeyPressed += new EventHandler(OnButtonFullPress);
                Microsoft.Devices.CameraButtons.ShutterKeyReleased += new EventHandler(OnButtonRelease);
                // Shows the live camera image through the brush; the camera raises Initialized
                // afterwards, where resolution and flash are applied.
                viewfinderBrush.SetSource(cam);
                txtRemaining.Text = "";
                txtTimer.Text = "";
            }
        }

        void cam_CaptureStarted(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(delegate
            {
            });
        }

        /// <summary>
        /// Leaving the page releases the camera and its handlers and resets the run state, so
        /// returning to the page goes through OnNavigatedTo again and creates a new camera and a
        /// fresh run.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (cam != null)
            {
                cam.Dispose();
                cam.Initialized -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_Initialized);
                cam.CaptureCompleted -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                cam.CaptureImageAvailable -= new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureImageAvailable);
                cam.CaptureThumbnailAvailable -= new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureThumbnailAvailable);
                Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed -= OnButtonHalfPress;
                Microsoft.Devices.CameraButtons.ShutterKeyPressed -= OnButtonFullPress;
                Microsoft.Devices.CameraButtons.ShutterKeyReleased -= OnButtonRelease;
            }
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled; //恢复锁屏...
            timer.Stop();
            txtTimer.Text = "";
            txtRemaining.Text = "";
            txtSummary.Text = "";
            GrdRepeat.Visibility = System.Windows.Visibility.Collapsed;
            GrdTimer.Visibility = System.Windows.Visibility.Collapsed;
            GrdSummary.Visibility = System.Windows.Visibility.Collapsed;
            pauseEnable = false;
            btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
            btnStart.Text = "开始";
        }

        /// <summary>
        /// Runs when a capture finishes: it counts one trial use, clears readyToTakePicture,
        /// re-enables the start button, and sets pauseEnable only while shots remain, so after the
        /// last shot the next start begins a fresh run.
        /// </summary>
        void cam_CaptureCompleted(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {            
            if ((Application.Current as App).IsTrial == true)
            {
                settings.TrialCount = settings.TrialCount - 1;
            }
            readyToTakePicture = true;
            btnStart.IsEnabled = true;
            paused = false;
            pauseEnable = repeater > 0;
        }


        /// <summary>
        /// Saves the full image twice under the same name built from savedCounter, already
        /// incremented by timer_Tick: once to the media library camera roll and once to isolated
        /// storage.
        /// </summary>
        void cam_CaptureImageAvailable(object sender, Microsoft.Devices.ContentReadyEventArgs e)
        {
            string fileName = savedCounter + ".jpg";
            try
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                });

                //save picture to media library
                library.SavePictureToCameraRoll(fileName, e.ImageStream);
                   Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                });             
                //save jpg of captured picture to storage (backup just-in-case) ..

                e.ImageStream.Seek(0, SeekOrigin.Begin);
                // The stream was rewound to the start because the camera-roll save read it; the
                // copy then moves 4096-byte blocks until Read returns 0.
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream file = iso.OpenFile(fileName, FileMode.Create, FileAccess.Write))
                    {
                        byte[] data = new byte[4096];
                        int bytesRead = -1;
                        while ((bytesRead = e.ImageStream.Read(data, 0, data.Length)) > 0)
                        {
                            file.Write(data, 0, bytesRead);
                        }
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                });

            }
            finally
            {
                //dispose the stream
                e.ImageStream.Close();
            }           

        }

        /// <summary>
        /// Writes the thumbnail stream to isolated storage as, for example, "1_th.jpg" for the
        /// first shot; the finally block closes the stream even if writing throws, and the
        /// exception itself is not caught here.
        /// </summary>
        public void cam_CaptureThumbnailAvailable(object sender, Microsoft.Devices.ContentReadyEventArgs e)
        {

            //save jpg of captured picture to storage (backup just-in-case) ..
            string fileName = savedCounter + "_th.jpg";
            try
            {
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream file = iso.OpenFile(fileName, FileMode.Create, FileAccess.Write))
                    {
                        byte[] data = new byte[4096];
                        int bytesRead = -1;
                        while ((bytesRead = e.ImageStream.Read(data, 0, data.Length)) > 0)
                        {
                            file.Write(data, 0, bytesRead);
                        }
                    }
                }


            }
            finally
            {
                //dispose the stream
                e.ImageStream.Close();
            }

        }

        /// <summary>
        /// With the camera ready, it picks the resolution and flash mode from the settings; in
        /// trial mode with no captures left it does neither.
        /// </summary>
        void cam_Initialized(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {   
            if ((Application.Current as App).IsTrial == true && settings.TrialCount == 0)
            {
                return;
            }
            try
            {
                // Reloads the settings now that cam is set, so resSize is parsed from the
                // resolution setting before the search below.
                GetSettings();
                IEnumerable<Size> res = cam.AvailableResolutions;                
                int j = 0;
                Size sel = new Size();
                int count = res.Count();
                int i = 0;
                settingsSize = res;
                // Searches for the resolution equal to resSize; if none matches, the loop runs out
                // and j is left on the last entry, so the last resolution in the list is used.
                // With an empty list ElementAt throws and the catch shows its message.
                for (i = 0; i < count; i++)
                {
                    j = i;
                    sel = res.ElementAt(i);
                    if (sel.Height == resSize.Height && sel.Width == resSize.Width)
                    {
                        break;
                    }
                }
                sel = res.ElementAt(j);
                cam.Resolution = sel;
                j = (j + 1) % count;

                

                // A flash setting that matches none of these names leaves the camera's flash mode
                // unchanged.
                switch (settings.FlashSetting)
                {
                    case "Auto":
                        cam.FlashMode = FlashMode.Auto;
                        break;
                    case "Disable":
                        cam.FlashMode = FlashMode.Off;
                        break;
                    case "Always":
                        cam.FlashMode = FlashMode.On;
                        break;
                    case "RedEye":
                        cam.FlashMode = FlashMode.RedEyeReduction;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                // Initialized may not be raised on the UI thread, so the message box is posted
                // through the page's Dispatcher.
                this.Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show("部分数值尚未设置");
                });
            }
        }

        /// <summary>
        /// Rotates the viewfinder brush about its center for each orientation and sizes the canvas
        /// to 480 by 640 in portrait or 640 by 480 in landscape; PortraitDown only sets the
        /// rotation and keeps the previous canvas size.
        /// </summary>
        void setOrientation(PageOrientation e)
        {
            switch (e)
            {

                case PageOrientation.Portrait:
                    viewfinderBrush.RelativeTransform = new CompositeTransform()
                    {
                        CenterX = 0.5,
                        CenterY = 0.5,
                        Rotation = 90,
                    };
                    viewfinderCanvas.Height = 640;
                    viewfinderCanvas.Width = 480;
                    break;

                case PageOrientation.PortraitUp:
                    viewfinderBrush.RelativeTransform = new CompositeTransform()
                    {
                        CenterX = 0.5,
                        CenterY = 0.5,
                        Rotation = 90,
                    };
                    viewfinderCanvas.Height = 640;
                    viewfinderCanvas.Width = 480;
                    break;
                case PageOrientation.PortraitDown:
                    viewfinderBrush.RelativeTransform = new CompositeTransform()
                    {
                        CenterX = 0.5,
                        CenterY = 0.5,
                        Rotation = -90,
                    };
                    break;

                case PageOrientation.LandscapeLeft:
                    viewfinderBrush.RelativeTransform = new CompositeTransform()
                    {
                        CenterX = 0.5,
                        CenterY = 0.5,
                        Rotation = 0,
                    };
                    viewfinderCanvas.Height = 480;
                    viewfinderCanvas.Width = 640;
                    break;

                case PageOrientation.LandscapeRight:
                    viewfinderBrush.RelativeTransform = new CompositeTransform()
                    {
                        CenterX = 0.5,
                        CenterY = 0.5,
                        Rotation = 180,
                    };
                    viewfinderCanvas.Height = 480;
                    viewfinderCanvas.Width = 640;
                    break;

                default:
                    break;

            }

            txtRemaining.HorizontalAlignment = HorizontalAlignment.Left;
            txtSummary.HorizontalAlignment = HorizontalAlignment.Center;
            txtSummary.VerticalAlignment = VerticalAlignment.Center;
            txtTimer.HorizontalAlignment = HorizontalAlignment.Left;
            txtTimer.VerticalAlignment = VerticalAlignment.Bottom;
            txtTimer.UpdateLayout();
        }

       
        /// <summary>
        /// Orientation is applied only once a camera exists; OnNavigatedTo applies the starting
        /// orientation itself.
        /// </summary>
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
                // Check that the cam object has been initialized
                if (cam != null) setOrientation(e.Orientation);
         
                // Continue with any additional logic
                base.OnOrientationChanged(e);
            }
#endregion

        /// <summary>
        /// Releasing the shutter key hides the preview labels from a half-press, but only when no
        /// countdown is ticking and no run is active, so a running or paused run keeps its display.
        /// </summary>
        private void OnButtonRelease(object sender, EventArgs e)
        {
            if(timer.IsEnabled == false && pauseEnable == false)
            {
            txtTimer.Text = "";
            txtRemaining.Text = "";                
                GrdTimer.Visibility = System.Windows.Visibility.Collapsed;
                GrdRepeat.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A half-press while the timer is stopped focuses the camera and previews the configured
        /// interval and shot count.
        /// </summary>
        private void OnButtonHalfPress(object sender, EventArgs e)
        {
            if (timer.IsEnabled == false)
            {
               cam.Focus();
               txtTimer.Text = string.Format("拍摄间隔 {0}秒", settings.TimerSetting); 
               txtRemaining.Text = string.Format("拍摄 {0}", settings.RepeatSetting);
                GrdTimer.Visibility = System.Windows.Visibility.Visible;
                GrdRepeat.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Unlike the start button, a full press only starts a run; while a run is active it is
        /// ignored, so the shutter key never pauses.
        /// </summary>
        private void OnButtonFullPress(object sender, EventArgs e)
        {
            if ((Application.Current as App).IsTrial == true && settings.TrialCount == 0)
            {
                Microsoft.Devices.CameraButtons.ShutterKeyPressed -= new EventHandler(OnButtonFullPress);
                MessageBox.Show("您的试用版期限已满,请购买完全版.");
                NavigationService.Navigate(new Uri("/Settings.xaml?parameter=AboutItem", UriKind.Relative));
                return;
            }
            if (pauseEnable == false)
            {
                GrdTimer.Visibility = System.Windows.Visibility.Visible;
                GrdRepeat.Visibility = System.Windows.Visibility.Visible;
                BeginAction();
            }
        }

        /// <summary>
        /// Called right after CaptureImage: it restarts the timer and, while shots remain, sets the
        /// next interval to TimerSetting + 1. For example, with TimerSetting 5 the first shot comes
        /// after 5 ticks and each later shot after 6, because the tick that follows subtracts 1
        /// before the display updates.
        /// </summary>
        private void DoReapeat()
        {
            this.Dispatcher.BeginInvoke(delegate()
            {
            });
            timer.Start();
            if (repeater > 0)
            {
                CountDown = int.Parse(settings.TimerSetting)+1;
                txtRemaining.Text = string.Format("拍摄剩余 {0}", repeater.ToString());                
                while (readyToTakePicture == false)
                {
                    //wait
                    Thread.Sleep(100);
                }
                //start again
            }
            else
            {
                // No shots left: the run ends with a message giving the number of photos taken,
                // and screen lock is turned back on. CountDown is still 0 here, so the timer
                // started above stops on its next tick in timer_Tick's below-zero branch.
                GrdTimer.Visibility = System.Windows.Visibility.Collapsed;
                GrdRepeat.Visibility = System.Windows.Visibility.Collapsed;
                MessageBox.Show(string.Format("已完成 {0} 照片拍摄",savedCounter));
                btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled; //恢复锁屏...
                //exit
            }
        }

        /// <summary>
        /// Each tick plays a countdown sound if enabled, lowers CountDown by one and shows what is
        /// left. At 0 it either ends a spent trial or takes a picture and hands over to DoReapeat.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // Any exception in a tick, such as a non-numeric TimerSetting in int.Parse, goes to
            // gracefullShutdown.
            try
            {
                if (settings.CheckBoxCountDown)
                {
                    // The looped fast beep starts once CountDown is below 4 before the decrement,
                    // but only for intervals longer than 2 seconds. With TimerSetting 5, the ticks
                    // at 5 and 4 play a single beep, and from 3 the loop runs until it is stopped
                    // at capture.
                    if (CountDown < 4 && int.Parse(settings.TimerSetting) > 2)
                    {
                        //fast beep   
                        rapidBeepInstance.Play();
                    }
                    else
                    {
                        beep.Play();
                    }
                }
                CountDown--;
                txtTimer.Text = string.Format("时间剩余 {0}秒", CountDown.ToString());
                if (CountDown == 0)
                {
                    
                    timer.Start();
                    // The trial is checked again at the moment of capture, since TrialCount may
                    // have reached zero during this run.
                    if ((Application.Current as App).IsTrial == true && settings.TrialCount == 0)
                    {
                        timer.Stop();
                        Microsoft.Devices.CameraButtons.ShutterKeyPressed -= new EventHandler(OnButtonFullPress);
                        MessageBox.Show("您的试用版期限已满,请购买应用程序.");
                        NavigationService.Navigate(new Uri("/Settings.xaml?parameter=AboutItem", UriKind.Relative));
                        if (rapidBeepInstance.State == SoundState.Playing)
                        {
                            rapidBeepInstance.Stop();
                        }
                    }
                    else
                    {
                        // repeater drops before the capture, so it counts the shots still to take
                        // after this one, and DoReapeat tests it for 0.
                        repeater--;
                        cam.Focus();
                        if (settings.CheckBoxShutter)
                        {
                            shutterSound.Play();

                        }
                        // Ticks stop during the capture and DoReapeat starts them again; the fast
                        // beep is stopped so it does not loop over the shutter sound.
                        timer.Stop();
                        if (rapidBeepInstance.State == SoundState.Playing)
                        {
                            rapidBeepInstance.Stop();
                        }
                        savedCounter++;
                        // The start button is disabled until cam_CaptureCompleted enables it
                        // again, so a run cannot be paused or restarted while a capture is in
                        // progress.
                        readyToTakePicture = false;
                        btnStart.IsEnabled = false;
                        cam.CaptureImage();
                        DoReapeat();
                    }
                }
                else if (CountDown < 0)
                {
                    // Reached on the tick after the last shot, when CountDown falls from 0 to -1;
                    // this stops the timer and any fast beep for good.
                    timer.Stop();
                    if (rapidBeepInstance.State == SoundState.Playing)
                    {
                        rapidBeepInstance.Stop();
                    }
                }
            }
            catch (Exception)
            {
                gracefullShutdown();
            }
        }
            
        /// <summary>
        /// Returns the camera's resolution list, or null when no camera has been created.
        /// </summary>
        public IEnumerable<Size> getRes()
        {
            IEnumerable<Size> res = null;
            if (cam != null)
            {
                res = cam.AvailableResolutions;
                int count = res.Count();
                for (int i = 0; i < count; i++)
                {
                    Size resx = res.ElementAt(i);
                }

            }
            return res;
        }
        /// <summary>
        /// Shows an error message and then releases the camera, its handlers and all three sound
        /// effects. Because the sounds are disposed, the page cannot play them again, and the
        /// message asks the user to restart the app.
        /// </summary>
        void gracefullShutdown()
        {
            MessageBox.Show("出现一个严重的错误,请重新启动应用程序.");
            if (cam != null)
            {
                cam.Dispose();
                cam.Initialized -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_Initialized);
                cam.CaptureCompleted -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                cam.CaptureImageAvailable -= new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureImageAvailable);
                cam.CaptureThumbnailAvailable -= new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(cam_CaptureThumbnailAvailable);
                Microsoft.Devices.CameraButtons.ShutterKeyHalfPressed -= OnButtonHalfPress;
                Microsoft.Devices.CameraButtons.ShutterKeyPressed -= OnButtonFullPress;
                Microsoft.Devices.CameraButtons.ShutterKeyReleased -= OnButtonRelease;
            }
            // Screen lock is restored and the timer stopped before the sounds are disposed, so no
            // further tick reaches them.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled; //恢复锁屏...
            timer.Stop();
            txtTimer.Text = "";
            txtRemaining.Text = "";
            pauseEnable = false;
            rapidBeepInstance.Dispose();
            beep.Dispose() ;
            shutterSound.Dispose();
            btnStart.IconUri = new Uri("/images/start.png", UriKind.Relative);
            btnStart.Text = "开始";
        }

      
    }
}

using System;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using WinForms = System.Windows.Forms;

namespace DynamicWallpaper
{
    /// <summary>
    /// Logika interakcji dla klasy wallpaper.xaml
    /// </summary>
    public partial class wallpaper : Window
    {
        public delegate void media_ended_func();
        public event media_ended_func media_ended;

        void move_to_fullscreen()
        {
            // Virtual screen size spans all monitors, so one window covers the whole desktop.
            this.Width = SystemParameters.VirtualScreenWidth;
            this.Height = SystemParameters.VirtualScreenHeight;
            // Top and Left are zero in the parent: MainWindow makes this window a child of the
            // desktop's WorkerW (or Progman), whose client area starts at the virtual screen's
            // origin, so a monitor placed left of or above the primary one is covered too.
            this.Top = 0;
            this.Left = 0;
        }

        public wallpaper()
        {
            InitializeComponent();

            move_to_fullscreen();

            // SystemEvents holds this handler, so it is unsubscribed when the window closes.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            move_to_fullscreen();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (null != media_ended) { media_ended(); }
            // Rewinding to zero and calling Play again makes the video loop; with LoadedBehavior
            // set to Manual it would not restart by itself. Listeners run before the rewind, once
            // per pass.
            mediaElement.Position = TimeSpan.Zero;
            mediaElement.Play();
        }
    }
}

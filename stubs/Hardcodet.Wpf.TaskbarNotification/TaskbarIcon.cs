// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon, which no registry here serves: the tray
// icon through Windows Forms' NotifyIcon, with its commands, context menu and custom balloons.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        private readonly Forms.NotifyIcon notifyIcon = new Forms.NotifyIcon();
        private readonly Popup balloonPopup = new Popup();
        private DispatcherTimer balloonTimer;

        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public string ToolTipText
        {
            get { return notifyIcon.Text; }
            set { notifyIcon.Text = value; }
        }

        public TaskbarIcon()
        {
            // This stub always shows Windows' generic application icon; the library's TaskbarIcon
            // shows the one its IconSource gives.
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.MouseClick += NotifyIcon_MouseClick;
            notifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;
            notifyIcon.Visible = true;
            // No dead icon stays in the tray once the program ends.
            if (Application.Current != null)
            {
                Application.Current.Exit += (sender, e) => notifyIcon.Dispose();
            }
        }

        private void NotifyIcon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left)
            {
                // The command runs at once here; the library delays a single left click by the
                // double-click time unless NoLeftClickDelay is set.
                Run(LeftClickCommand);
            }
            else if ((e.Button == Forms.MouseButtons.Right) && (ContextMenu != null))
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
        }

        private void NotifyIcon_MouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left)
            {
                Run(DoubleClickCommand);
            }
        }

        private static void Run(ICommand command)
        {
            if ((command != null) && command.CanExecute(null))
            {
                // The parameter is always null in this stub, where the library passes
                // LeftClickCommandParameter or DoubleClickCommandParameter.
                command.Execute(null);
            }
        }

        /// <summary>
        /// Shows the element at the bottom right of the work area, closed after timeout ms when
        /// one is given.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            balloon.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Rect workArea = SystemParameters.WorkArea;
            balloonPopup.Child = balloon;
            balloonPopup.AllowsTransparency = true;
            balloonPopup.PopupAnimation = animation;
            balloonPopup.Placement = PlacementMode.AbsolutePoint;
            balloonPopup.HorizontalOffset = workArea.Right - balloon.DesiredSize.Width;
            balloonPopup.VerticalOffset = workArea.Bottom - balloon.DesiredSize.Height;
            balloonPopup.IsOpen = true;
            if (timeout.HasValue)
            {
                balloonTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
                balloonTimer.Tick += (sender, e) => CloseBalloon();
                balloonTimer.Start();
            }
        }

        public void CloseBalloon()
        {
            if (balloonTimer != null)
            {
                balloonTimer.Stop();
                balloonTimer = null;
            }
            balloonPopup.IsOpen = false;
            balloonPopup.Child = null;
        }
    }
}

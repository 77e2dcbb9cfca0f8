/*
 * Copies files into a playlist folder, and checks for a newer version, on background threads. Each
 * worker is set up and started from MainWindow. Its handlers are static, so the window travels
 * inside the Tuple passed to RunWorkerAsync. DoWork reads the window from that tuple and hands it
 * on through ReportProgress and e1.Result. The progress and completion handlers then update this
 * window's controls.
 */
using System;
using System.Reflection;
using System.Windows;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Windows.Controls;
using DynamicWallpaper.commands;
using DynamicWallpaper.data;
namespace DynamicWallpaper
{
    public partial class MainWindow
    {
        /// <summary>
        /// Copies dropped or picked files into the selected playlist folder. The constructor turns
        /// progress reporting on and cancellation off. Callers check IsBusy before starting it, so
        /// only one copy batch runs at a time.
        /// </summary>
        BackgroundWorker copyfiles_worker = new BackgroundWorker();

        #region Backgroundworker for receiving files
        static void DoWork(object s1, DoWorkEventArgs e1)
        {
            BackgroundWorker worker = s1 as BackgroundWorker;
            Tuple<MainWindow, string[],string> res = e1.Argument as Tuple<MainWindow, string[],string>;
            MainWindow win = res.Item1;
            String[] filelist = res.Item2;
            string picklist = res.Item3;
            foreach (String i in filelist)
            {
                string filename = System.IO.Path.GetFileName(i);
                string target = YLLibs.Global.ModulePath + "\\wallpapers\\" + picklist + "\\" + filename;
                try
                {
                    // The percentage is always 0; only the user state is read. It is reported
                    // before the copy so that the label names the file now being copied.
                    worker.ReportProgress(0, new Tuple<MainWindow,string>(win, filename));
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(i, target, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(App.Lang["failed_to_copyfile"],ex.Message), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            // The window is passed back so that the static completion handler can reach the
            // instance.
            e1.Result = new Tuple<MainWindow>(win);
        }
        #endregion

        /// <summary>
        /// Shows the file name sent from DoWork in the progress label, using the "copyfileprogress"
        /// format string.
        /// </summary>
        static void ProgressChanged(object s1, ProgressChangedEventArgs e1)
        {
            Tuple<MainWindow, string> res = e1.UserState as Tuple<MainWindow, string>;
            MainWindow win = res.Item1;
            string filename = res.Item2;
            win.progressLabel.Content = String.Format(App.Lang["copyfileprogress"], filename);
        }

        /// <summary>
        /// Rebuilds the file list so newly copied files appear, then hides the progress panel that
        /// was shown before the worker started.
        /// </summary>
        static void RunWorkerCompleted(object s1, RunWorkerCompletedEventArgs e1)
        {
            MainWindow win = ((e1.Result) as Tuple<MainWindow>).Item1;
            win.refresh_filelist();
            win.progressPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Started once, from the constructor, with a Tuple holding the window.
        /// </summary>
        BackgroundWorker checkupdate_worker = new BackgroundWorker();
        #region 检测更新
        static void CheckUpdate_DoWork(object s1, DoWorkEventArgs e1)
        {
            MainWindow win = (e1.Argument as Tuple<MainWindow>).Item1;
            int result = -1;
            string server_ver = "";
            string current_ver = "";

                try
                {
                    #region get server version information
                    using (WebClient wc = new WebClient())
                    {
                        server_ver = wc.DownloadString(App.url_versionfile);
                    }
                    #endregion

                    #region get current version information

                        current_ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    #endregion

                    #region get compare result
                    if (server_ver.Trim(new char[] { '\r', '\n', ' ' }) != (current_ver.Trim(new char[] { '\r', '\n', ' ' })))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    #endregion
                }
                catch
                {
                    // Any download or parsing exception lands here, and the completion handler
                    // then shows nothing.
                    result = -1;
                }
            e1.Result = new Tuple<MainWindow, int, string, string>(win, result, current_ver, server_ver);
        }

        /// <summary>
        /// Only code 1 raises the tray balloon; codes 0 and -1 are silent. Both version strings are
        /// passed into the "VersionUpdateMessage" format, current version first.
        /// </summary>
        static void CheckUpdate_RunWorkerCompleted(object s1, RunWorkerCompletedEventArgs e1)
        {
            Tuple<MainWindow, int, string, string> res = e1.Result as Tuple<MainWindow, int, string, string>;
            MainWindow win = res.Item1;
            int check_result = res.Item2;
            string current_ver = res.Item3;
            string server_ver = res.Item4;
            if (check_result == 1)   //有新版本，提示退出
            {
                upgrade_prompt upgrade_balloon = new upgrade_prompt(String.Format(App.Lang["VersionUpdateMessage"], current_ver, server_ver), win.trayicon);
                win.trayicon.ShowCustomBalloon(upgrade_balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, null);
            }
        }
        #endregion

        /// <summary>
        /// Fetches the latest post from a feed; it is set up in the constructor and started by
        /// dispatcherTimer_pusher_Tick.
        /// </summary>
        BackgroundWorker notifypush_worker = new BackgroundWorker();
    }
}

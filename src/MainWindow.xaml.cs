/*
 * Places a second window (wallpaper) behind the desktop icons and shows image or video files from
 * playlist folders under the module's wallpapers directory. This settings window manages those
 * folders and shows their files. The constructor sets up everything: it enforces a single
 * instance, reparents the wallpaper window, fills the combo boxes from stored settings, wires the
 * background workers and timers, and runs the registration check. State is shared through
 * App.RegSettings keys; most importantly, play_now writes last_wallpaper and last_time, which
 * auto_change_wallpaper, play_next, play_previous and play_random read back. Automatic changes
 * come from a 10-second timer while no timed media is loaded, and from the wallpaper window's
 * media_ended event otherwise.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DynamicWallpaper.data;
using DynamicWallpaper.tools;
using System.Xml;
using Microsoft.Win32;

namespace DynamicWallpaper
{
    public partial class MainWindow:MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Holds both an image element and a mediaElement. play_now keeps only one of them visible
        /// at a time.
        /// </summary>
        private wallpaper desktopwallpaper_window = new wallpaper();
        private ObservableCollection<string> list_wallpaperfolders = new ObservableCollection<string>();
        private ObservableCollection<wallpaper_item> list_wallpapers = new ObservableCollection<wallpaper_item>();
        /// <summary>
        /// Entries hold a length in seconds and a translated label. An interval_sec of 0 means the
        /// wallpaper never changes automatically.
        /// </summary>
        private ObservableCollection<interval_item> list_inervals = new ObservableCollection<interval_item>();
        private ObservableCollection<stretch_item> list_stretchmodes = new ObservableCollection<stretch_item>();
        /// <summary>
        /// Decides what Window_Closing does. HIDE cancels the close and hides to the tray, ASK asks
        /// the user to confirm, and FORCE closes without asking.
        /// </summary>
        enum CLOSEMODE
        {
            FORCE,
            ASK,
            HIDE, 
        }
        /// <summary>
        /// The default is HIDE, so the title bar close button only hides the window. The exit menus
        /// switch to ASK, and the registration check switches to FORCE.
        /// </summary>
        private CLOSEMODE closemode = CLOSEMODE.HIDE;
        private ObservableCollection<playorder_item> list_playorders = new ObservableCollection<playorder_item>();
        /// <summary>
        /// A single shared generator, reused by every play_random call.
        /// </summary>
        private System.Random random_numbers = new Random();
        /// <summary>
        /// Kept in a static field so the named mutex stays referenced, and owned, for the life of
        /// the process.
        /// </summary>
        private static Mutex single_instance_mutex;
        public MainWindow()
        {
            InitializeComponent();
            
            App.Lang.ReplaceWindowStrings(this);
            
            #region 实例化
            bool createdNew;  
            // The mutex is requested with initial ownership under a fixed name. createdNew is
            // false when another process already holds that name, so the second instance shows a
            // message and shuts down.
            single_instance_mutex = new Mutex(true, "imDesktop-77312368712638ABCAASDI37", out createdNew);  
            if (!createdNew)  
            {
                MessageBox.Show(App.Lang["alreadyrun"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Shutdown is only queued, so the constructor returns here.
                Application.Current.Shutdown();
                return;
            }

            
            WindowInteropHelper wih = new WindowInteropHelper(desktopwallpaper_window);
            wih.Owner = wih.Handle;
            // Show creates the native handle that wih.Handle returns in the SetParent calls below,
            // so it has to come before them.
            desktopwallpaper_window.Show();

            // When a video ends, the same interval check as the timer runs, so playback can move
            // on to the next file.
            desktopwallpaper_window.media_ended += new DynamicWallpaper.wallpaper.media_ended_func(media_ended);

            IntPtr progman = W32.FindWindow("Progman", null);
            if (progman != IntPtr.Zero)
            {
                IntPtr resultA = IntPtr.Zero;
                // Sends message 0x052C to Progman and waits at most 0x3e8 = 1000 ms. The result
                // value is not used.
                W32.SendMessageTimeout(progman, 0x052C, IntPtr.Zero, IntPtr.Zero, W32.SendMessageTimeoutFlags.SMTO_NORMAL, 0x3e8, out resultA);

                IntPtr workerw = IntPtr.Zero;
                // Looks for the top-level window that contains a SHELLDLL_DefView child, then
                // takes the next top-level WorkerW window after it. The callback always returns
                // true, so every window is checked, and a later match overwrites an earlier one.
                W32.EnumWindows(
                    delegate(IntPtr tophandle, IntPtr topparamhandle)
                    {
                        if (W32.FindWindowEx(tophandle, IntPtr.Zero, "SHELLDLL_DefView", IntPtr.Zero) != IntPtr.Zero)
                        {
                            workerw = W32.FindWindowEx(IntPtr.Zero, tophandle, "WorkerW", IntPtr.Zero);
                        }
                        return true;
                    },
                    IntPtr.Zero
                );

                if (workerw != IntPtr.Zero)
                {
                    OperatingSystem os = System.Environment.OSVersion;
                    // On OS version 6.1 the WorkerW is hidden (ShowWindow 0) and the wallpaper
                    // window goes under Progman. On every other version the WorkerW is shown
                    // (ShowWindow 5) and becomes the parent.
                    if ((os.Version.Major == 6) && (os.Version.Minor == 1))
                    {
                        W32.ShowWindow(workerw, 0);
                        W32.SetParent(wih.Handle, progman);
                    }
                    else
                    {
                        W32.ShowWindow(workerw, 5);
                        W32.SetParent(wih.Handle, workerw);
                    }
                }
                else
                {
                    // The wallpaper window stays where it is, not reparented, and only this
                    // message is shown.
                    MessageBox.Show(App.Lang["upgradewindowstolatest"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                MessageBox.Show(App.Lang["upgradewindowstolatest"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            button_add.ToolTip = App.Lang["addplaylist"];
            button_del.ToolTip = App.Lang["delplaylist"];

            // The list holds lengths in seconds; for example 300 is 5 minutes and 2592000 is 30
            // days. The first entry, 0, turns automatic changes off.
            list_inervals.Add(new interval_item() { interval_sec = 0, description = App.Lang["never"] });
            list_inervals.Add(new interval_item() { interval_sec = 60, description = App.Lang["minute1"] });
            list_inervals.Add(new interval_item() { interval_sec = 300, description = App.Lang["minute5"] });
            list_inervals.Add(new interval_item() { interval_sec = 600, description = App.Lang["minute10"]  });
            list_inervals.Add(new interval_item() { interval_sec = 1800, description = App.Lang["minute30"]  });
            list_inervals.Add(new interval_item() { interval_sec = 3600, description = App.Lang["minute60"]  });
            list_inervals.Add(new interval_item() { interval_sec = 7200, description = App.Lang["hour2"]  });
            list_inervals.Add(new interval_item() { interval_sec = 43200, description = App.Lang["hour12"]  });
            list_inervals.Add(new interval_item() { interval_sec = 86400, description = App.Lang["day1"]  });
            list_inervals.Add(new interval_item() { interval_sec = 172800, description = App.Lang["day2"] });
            list_inervals.Add(new interval_item() { interval_sec = 432000, description = App.Lang["day5"]  });
            list_inervals.Add(new interval_item() { interval_sec = 604800, description = App.Lang["day7"]  });
            list_inervals.Add(new interval_item() { interval_sec = 2592000, description = App.Lang["month1"]  });
            comboBox_interval.ItemsSource = list_inervals;
            try
            {
                // The stored text is converted to double so it can match the numeric values in the
                // list. Text that fails to convert is skipped, and nothing is selected.
                comboBox_interval.SelectedValue = Convert.ToDouble(App.RegSettings["current_interval", "0"]);
            }
            catch 
            {}

            list_stretchmodes.Add(new stretch_item() { stretch_mode = Stretch.Fill, description = App.Lang["mode_fill"] });
            list_stretchmodes.Add(new stretch_item() { stretch_mode = Stretch.None, description = App.Lang["mode_none"] });
            list_stretchmodes.Add(new stretch_item() { stretch_mode = Stretch.Uniform, description = App.Lang["mode_uniform"] });
            list_stretchmodes.Add(new stretch_item() { stretch_mode = Stretch.UniformToFill, description = App.Lang["mode_UniformToFill"] });
            comboBox_stretchmodes.ItemsSource = list_stretchmodes;
            // The stored value is the enum name written by comboBox_position_SelectionChanged,
            // such as "Uniform". The default is a numeric string, "3" for UniformToFill. Enum
            // parsing accepts either form.
            comboBox_stretchmodes.SelectedValue = (Stretch)Stretch.Parse(typeof(Stretch),App.RegSettings["current_stretch", ((int)Stretch.UniformToFill).ToString()]);

            // Value "1" plays in order. auto_change_wallpaper treats any other value, here "2", as
            // shuffle.
            list_playorders.Add(new playorder_item() { value = "1", description = App.Lang["playinorder"] });
            list_playorders.Add(new playorder_item() { value = "2", description = App.Lang["shuffle"] });
            comboBox_playorders.ItemsSource = list_playorders;
            comboBox_playorders.SelectedValue = App.RegSettings["play_order_mode", "1"];

            try
            {
                // The play order only matters when the interval is not 0, so it is hidden
                // otherwise. Unboxing a null SelectedValue throws, and the catch then leaves both
                // controls visible.
                comboBox_playorders.Visibility = ((double)comboBox_interval.SelectedValue == 0) ? Visibility.Hidden : Visibility.Visible;
                label_playorders.Visibility = comboBox_playorders.Visibility;
            }
            catch
            {}

            load_lang_menu();
            try
            {
                slider.Value = Convert.ToDouble(App.RegSettings["media_volume", "0.5"]);
            }
            catch
            {}
            // The colour is stored as a "#RRGGBB" string and fills both the swatch label and the
            // wallpaper window's grid, which shows around an image that does not cover the screen.
            Color c = (Color)ColorConverter.ConvertFromString(App.RegSettings["bkcolor", "#000000"]);
            label_bkcolor.Background = new SolidColorBrush(c);
            desktopwallpaper_window.grid.Background = new SolidColorBrush(c);

            checkBox_autorun.IsChecked = autorun_helper.is_startup_item("imDesktop");

            // Setting SelectedItem fires comboBox_SelectionChanged, which loads the file list and
            // starts playback. A saved name that is no longer a folder matches no item, so nothing
            // is selected or played.
            refresh_playlist();
            comboBox.SelectedItem = App.RegSettings["selected_playlist", "Default"];
            #endregion

            #region trayicon
            trayicon.ToolTipText = App.Lang["AppName"];
            // A left click and a double click both run the same command type, which holds a
            // reference to this window.
            trayicon.DoubleClickCommand = new commands.trayicon_leftclick_cmd() { mainwindow = this };
            trayicon.LeftClickCommand = new commands.trayicon_leftclick_cmd() { mainwindow = this };

            menuitem_exit.Header = App.Lang["exit"];
            menuitem_show.Header = App.Lang["show"];
            menuitem_pause.Header = App.Lang["pause"];
            menuitem_play.Header = App.Lang["play"];
            menuitem_playnext.Header = App.Lang["playnext"];
            menuitem_playpre.Header = App.Lang["playpre"];
            menuitem_mute.Header = App.Lang["mute"];
            #endregion

            #region backgroundworker1
            // Each worker handler is static and finds the window in its argument or result tuple.
            copyfiles_worker.WorkerSupportsCancellation = false;
            copyfiles_worker.WorkerReportsProgress = true;
            copyfiles_worker.DoWork += new DoWorkEventHandler(DoWork);
            copyfiles_worker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            copyfiles_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            #endregion

            #region checkupdate_worker
            checkupdate_worker.WorkerSupportsCancellation = false;
            checkupdate_worker.WorkerReportsProgress = false;
            checkupdate_worker.DoWork += new DoWorkEventHandler(CheckUpdate_DoWork);
            checkupdate_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CheckUpdate_RunWorkerCompleted);
            #endregion

            #region notifypush_worker
            notifypush_worker.WorkerSupportsCancellation = false;
            notifypush_worker.WorkerReportsProgress = false;
            notifypush_worker.DoWork += new DoWorkEventHandler(notifypush_DoWork);
            notifypush_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(notifypush_RunWorkerCompleted);
            #endregion

            #region dispatcherTimer_Tick
            // Every 10 seconds, an automatic change is considered while the wallpaper is an image.
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += new EventHandler(dispatcherTimer_Tick);
            dt.Interval = new TimeSpan(0, 0, 10);
            dt.Start();
            #endregion

            #region dispatcherTimer_update_Tick
            // The update check runs only once, at startup.
            checkupdate_worker.RunWorkerAsync(new Tuple<MainWindow>(this));
            #endregion

            #region dispatcherTimer_pusher_Tick
            DispatcherTimer dt_pusher = new DispatcherTimer();
            dt_pusher.Tick += new EventHandler(dispatcherTimer_pusher_Tick);
            // The timer fires every 29 minutes, but its tick starts a fetch at most once every 24
            // hours.
            dt_pusher.Interval = new TimeSpan(0, 29, 0);  //半个小时检测一次
            dt_pusher.Start();
            #endregion

            show_if_runfirst();
            #region 验证
            // An unregistered copy used for more than 7 days, or a registered one that has
            // expired, gets the modal buynow dialog. After that, FORCE lets Window_Closing close
            // the window without asking.
            if (App.Registration.IsRegistered == false)
            {
                if (App.Registration.UsedDays > 7)
                {
                    buynow bn = new buynow();
                    bn.ShowDialog();
                    closemode = CLOSEMODE.FORCE;
                    Close();
                    return;
                }
            }
            else
            {
                if (App.Registration.IsExpired == true)
                { 
                    buynow bn = new buynow();
                    bn.ShowDialog();
                    closemode = CLOSEMODE.FORCE;
                    Close();
                    return;
                }
            }
            #endregion
        }

        /// <summary>
        /// Loads the feed at App.url_wallpapers_lastposts and takes the title and link of the first
        /// /rss/channel/item. If the feed has no items or loading fails, both strings stay empty,
        /// and the completion handler then shows nothing.
        /// </summary>
        private static void notifypush_DoWork(object s1, DoWorkEventArgs e1)
        {
            MainWindow win = (e1.Argument as Tuple<MainWindow>).Item1;
            string title = "";
            string url = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not loaded.
                doc.XmlResolver = null;
                doc.Load(App.url_wallpapers_lastposts);
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("/rss/channel/item");
                if (nodes.Count > 0)
                {
                    XmlNode node = nodes[0];
                    title = node["title"].InnerText;
                    url = node["link"].InnerText;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("read xml error:" + ex.Message);
            }
            e1.Result = new Tuple<MainWindow, string,string>(win, title, url);
        }

        /// <summary>
        /// A balloon is shown only when the title and link are both non-empty and the link differs,
        /// ignoring case, from the last link shown. Storing the link stops the same post from
        /// appearing again.
        /// </summary>
        private static void notifypush_RunWorkerCompleted(object s1, RunWorkerCompletedEventArgs e1)
        {
            Tuple<MainWindow, string, string> res = e1.Result as Tuple<MainWindow, string, string>;
            MainWindow mainwindow = res.Item1;
            string wallpapertitle = res.Item2;
            string wallpaperurl = res.Item3;
            string lastwallpaperurl = App.RegSettings["last_pushwallpaper_url", ""];
            if ((wallpapertitle.Length > 0) && (wallpaperurl.Length > 0) && (String.Compare(lastwallpaperurl, wallpaperurl, true) != 0))
            {
                wallpaper_pusher pusher_balloon = new wallpaper_pusher(wallpapertitle, wallpaperurl, mainwindow.trayicon);
                mainwindow.trayicon.ShowCustomBalloon(pusher_balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, null);
                App.RegSettings["last_pushwallpaper_url"] = wallpaperurl;
            }
        }

        /// <summary>
        /// Moves on to the next wallpaper once more than interval_sec seconds have passed since
        /// play_now last wrote last_time. For example, with an interval of 300 and a last change
        /// 360 seconds ago, 360 &gt; 300, so it advances. A missing or unreadable last_time throws
        /// here and is logged, so nothing changes until something has been played.
        /// </summary>
        private void auto_change_wallpaper()
        {
            try
            {
                double interval_sec = Convert.ToDouble(App.RegSettings["current_interval", "0"]);
                if (interval_sec == 0)   //如果手动选项为不自动更换，则直接退出
                {
                    return;
                }

                // last_time is written in 24-hour "yyyy-MM-dd HH:mm:ss" and parsed back with the
                // current culture.
                DateTime last_time = DateTime.Parse(App.RegSettings["last_time", ""]);
                if (((DateTime.Now - last_time).TotalSeconds) > (interval_sec))
                {
                    // The order mode is compared with "1" ignoring case. Any other stored value
                    // picks a random file.
                    if (String.Compare(App.RegSettings["play_order_mode", "1"], "1", true) == 0)
                    {
                        play_next();
                    }
                    else
                    {
                        play_random();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The check runs only when mediaElement has no timed duration, which covers images and an
        /// empty element. For a loaded video, moving on waits for media_ended.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (desktopwallpaper_window.mediaElement.NaturalDuration.HasTimeSpan == false)  //图片文件没有设置播放时长
            {
                auto_change_wallpaper();
            }
        }

        private void media_ended()
        {
            auto_change_wallpaper();
        }

        /// <summary>
        /// A missing or unreadable timestamp becomes 2000-01-01, so the 24-hour test passes on the
        /// first tick. The timestamp is saved when the fetch starts, whether or not a balloon is
        /// shown later.
        /// </summary>
        private void dispatcherTimer_pusher_Tick(object sender, EventArgs e)
        {
            string last_pushdone = App.RegSettings["last_pushwallpaper", ""];
            DateTime last_pushdone_time;
            try
            {
                last_pushdone_time = DateTime.Parse(last_pushdone);
            }
            catch
            {
                last_pushdone_time = new DateTime(2000, 1, 1);
            }
            // The fetch also needs the worker to be idle and more than 7 days of use recorded.
            if (((DateTime.Now - last_pushdone_time).TotalHours > 24) && (notifypush_worker.IsBusy == false) && (App.Registration.UsedDays > 7))
            {
                notifypush_worker.RunWorkerAsync(new Tuple<MainWindow>(this));
                App.RegSettings["last_pushwallpaper"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        #region 如果程序第一次启动，则显示balloontip引导使用
        /// <summary>
        /// first_run defaults to "true", so on a fresh install the window and the wizard balloon
        /// appear once. The flag is then stored as "false".
        /// </summary>
        private void show_if_runfirst()
        {
            if (String.Compare(App.RegSettings["first_run", "true"], "true", true) == 0)
            {
                Visibility = Visibility.Visible;
                firstrun_wizard wizard_balloon = new firstrun_wizard(trayicon);
                trayicon.ShowCustomBalloon(wizard_balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, null); 
                App.RegSettings["first_run"] = "false";
            }
        }
        #endregion

        /// <summary>
        /// Resumes the last wallpaper if its full path, compared ignoring case, is among the
        /// selected folder's files. Otherwise it plays the folder's first file. An empty folder
        /// plays nothing.
        /// </summary>
        private void play_selectedlist()
        {
            DirectoryInfo di = new DirectoryInfo(YLLibs.Global.ModulePath + "\\wallpapers\\" + comboBox.SelectedItem);
            FileInfo[] fs = di.GetFiles("*");
            string lastfile = App.RegSettings["last_wallpaper", ""];
            bool lastfile_exist = false;
            for (int i = 0; i < fs.Length; i++)
			{
			     if (String.Compare(lastfile, fs[i].FullName, true) == 0)
                 {
                     lastfile_exist = true;
                 }
			}
            if (fs.Length > 0)
            {
                play_now(lastfile_exist ? lastfile : fs[0].FullName);
            }
        }

        /// <summary>
        /// Works in the folder of last_wallpaper, not in the folder selected in the combo box, and
        /// follows the order GetFiles returns. A stored path that is no longer in that folder
        /// restarts at the first file. An empty or unusable stored path throws, is logged, and
        /// nothing changes.
        /// </summary>
        private void play_next()
        {
            try
            {
                string lastpath = App.RegSettings["last_wallpaper", ""];
                string dirname = Path.GetDirectoryName(lastpath);
                DirectoryInfo di = new DirectoryInfo(dirname);
                FileInfo[] fs = di.GetFiles("*");
                if (fs.Length > 0)
                {
                    int file_index = -1;
                    for (int i = 0; i < fs.Length; i++)
                    {
                        if (String.Compare(fs[i].FullName, lastpath, true) == 0)
                        {
                            file_index = i;
                            break;
                        }
                    }
                    if (file_index == -1)
                    {
                        play_now(fs[0].FullName);
                    }
                    else
                    {
                        // The index wraps around. For example, with 3 files and the current one at
                        // index 2, (2 + 1) % 3 = 0 goes back to the first file.
                        int next_index = (file_index + 1) % fs.Length;
                        play_now(fs[next_index].FullName);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void play_random()
        {
            try
            {
                string lastpath = App.RegSettings["last_wallpaper", ""];
                string dirname = Path.GetDirectoryName(lastpath);
                DirectoryInfo di = new DirectoryInfo(dirname);
                FileInfo[] fs = di.GetFiles("*");
                if (fs.Length > 0)
                {
                    // Next(n) returns 0 to n-1, so any file in the folder can come up, including
                    // the one already playing.
                    int ri = random_numbers.Next(fs.Length);
                    play_now(fs[ri].FullName);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void play_previous()
        {
            try
            {
                string lastpath = App.RegSettings["last_wallpaper", ""];
                string dirname = Path.GetDirectoryName(lastpath);
                DirectoryInfo di = new DirectoryInfo(dirname);
                FileInfo[] fs = di.GetFiles("*");
                if (fs.Length > 0)
                {
                    int file_index = -1;
                    for (int i = 0; i < fs.Length; i++)
                    {
                        if (String.Compare(fs[i].FullName, lastpath, true) == 0)
                        {
                            file_index = i;
                            break;
                        }
                    }
                    if (file_index == -1)
                    {
                        play_now(fs[0].FullName);
                    }
                    else
                    {
                        // Index 0 wraps to the last file. For example, with 3 files, 0 becomes 2.
                        int pre_index = (file_index - 1) < 0 ? (fs.Length - 1) : (file_index - 1);
                        play_now(fs[pre_index].FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// image_checker decides between the image path and the media path. On success,
        /// last_wallpaper and last_time are updated, which next, previous, random and the interval
        /// check all rely on. Any exception is only logged, and those settings then keep their old
        /// values.
        /// </summary>
        private void play_now(String filepath)
        {
            try
            {
                if (tools.image_checker.is_file_image(filepath))  
                {
                    // The media element is emptied and closed first, so a video stops before the
                    // image takes its place.
                    desktopwallpaper_window.mediaElement.Visibility = Visibility.Hidden;
                    desktopwallpaper_window.mediaElement.Source = null;
                    desktopwallpaper_window.mediaElement.Close();
                    desktopwallpaper_window.image.Stretch = (Stretch)comboBox_stretchmodes.SelectedValue;
                    System.Drawing.Bitmap input_bitmap = new System.Drawing.Bitmap(filepath);
                    tools.image_tools.Rotate(input_bitmap);
                    double w_image = input_bitmap.Width;
                    double h_image = input_bitmap.Height;
                    double ratio_image = h_image / w_image;
                    double w_screen = SystemParameters.VirtualScreenWidth;
                    double h_screen = SystemParameters.VirtualScreenHeight;
                    double dw = w_image - w_screen;
                    double dh = h_image - h_screen;
                    System.Drawing.Bitmap output_bitmap = null;
                    // The image is scaled down only when it is larger than the virtual screen in
                    // both width and height. The side with the larger excess is fitted and the
                    // aspect ratio kept. For example, a 3840x2160 image on a 1920x1080 screen
                    // gives dw = 1920 and dh = 1080; since dw > dh, the new size is 1920 x
                    // 1920*0.5625 = 1080.
                    if ((dw > 0) && (dh > 0))  //图片较大请您，需要进行缩小
                    {
                        double nw = 0, nh = 0;
                        if (dw > dh)
                        {
                            nw = w_screen;
                            nh = nw * ratio_image;
                        }
                        else
                        {
                            nh = h_screen;
                            nw = nh / ratio_image;
                        }
                        output_bitmap = new System.Drawing.Bitmap(input_bitmap, new System.Drawing.Size((int)nw, (int)nh));
                    }
                    else
                    {
                        // A copy is made in both branches, so output_bitmap can be disposed along
                        // with the input.
                        output_bitmap = new System.Drawing.Bitmap(input_bitmap);
                    }
                    // The ImageSource is built before either bitmap is disposed, and the code
                    // after this works only with image_source.
                    var image_source = tools.image_tools.BitmapToImageSource(output_bitmap);
                    if (output_bitmap != null)
                    {
                        output_bitmap.Dispose();
                    }
                    if (input_bitmap != null)
                    {
                        input_bitmap.Dispose();
                    }
                    desktopwallpaper_window.image.Source = image_source;

                    desktopwallpaper_window.image.Visibility = Visibility.Visible;
                    // Both branches fade the new content in from opacity 0 to 1 over one second.
                    desktopwallpaper_window.image.BeginAnimation(Image.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(1)));
                }
                else
                {
                    desktopwallpaper_window.image.Visibility = Visibility.Hidden;
                    desktopwallpaper_window.image.Source = null;
                    desktopwallpaper_window.mediaElement.Stretch = (Stretch)comboBox_stretchmodes.SelectedValue;
                    desktopwallpaper_window.mediaElement.Source = new Uri(filepath); 
                    // The volume is read from the setting that slider_ValueChanged writes; it
                    // defaults to 0.5.
                    desktopwallpaper_window.mediaElement.Volume = Convert.ToDouble(App.RegSettings["media_volume", "0.5"]);
                    desktopwallpaper_window.mediaElement.Play();
                    desktopwallpaper_window.mediaElement.Visibility = Visibility.Visible;
                    desktopwallpaper_window.mediaElement.BeginAnimation(Control.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(1)));
                }
                GC.Collect();
                App.RegSettings["last_wallpaper"] = filepath;
                App.RegSettings["last_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the grid from the files in the selected playlist folder. The display name is
        /// looked up in App.Lang using the file name without its extension. A thumbnail that cannot
        /// be read leaves the icon null. Any other error leaves the list as it was at the moment of
        /// the error.
        /// </summary>
        private void refresh_filelist()
        {
            try
            {
                list_wallpapers.Clear();
                DirectoryInfo di = new DirectoryInfo(YLLibs.Global.ModulePath + "\\wallpapers\\" + comboBox.SelectedItem);
                FileInfo[] fs = di.GetFiles("*");
                foreach (FileInfo fi in fs)
                {
                    wallpaper_item wi = new wallpaper_item();
                    wi.fullpathname = fi.FullName;
                    wi.filename = System.IO.Path.GetFileNameWithoutExtension(fi.Name);
                    wi.translate_name = App.Lang[wi.filename];
                    wi.setaswallpaper = App.Lang["setaswallpaper"];
                    wi.delfile = App.Lang["delwallpaper"];
                    wi.renamefile = App.Lang["renamefile"];
                    try
                    {
                        wi.shellicon = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(wi.fullpathname).Thumbnail.BitmapSource;
                        wi.shellicon.Freeze();  //防止错误：调用线程无法访问此对象，因为另一个线程拥有该对象。
                    }
                    catch
                    {
                        wi.shellicon = null;
                    }
                    list_wallpapers.Add(wi);
                }
                dataGrid.ItemsSource = list_wallpapers;
                dataGrid.Columns[0].Header = "";
                dataGrid.Columns[1].Header = App.Lang["wallpaper"];
                dataGrid.Columns[2].Header = App.Lang["action"];
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each subfolder of wallpapers is a playlist, and its folder name becomes the combo box
        /// item.
        /// </summary>
        private void refresh_playlist()
        {
            try
            {
                list_wallpaperfolders.Clear();
                DirectoryInfo di = new DirectoryInfo(YLLibs.Global.ModulePath + "\\wallpapers");
                DirectoryInfo[] dis = di.GetDirectories("*");
                foreach (DirectoryInfo wd in dis)
                {
                    list_wallpaperfolders.Add(wd.Name);
                }
                comboBox.ItemsSource = list_wallpaperfolders;
            }
            catch
            {
            }
        }

        /// <summary>
        /// After the wallpaper window closes, the wallpaper path stored under HKCU\Control
        /// Panel\Desktop is applied again. SystemParametersInfo 0x0014 sets the desktop wallpaper,
        /// and the flags 0x0001 | 0x02 update the user profile and broadcast the change.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            desktopwallpaper_window.Close();
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", false);
            string mValue = rk.GetValue("WallPaper").ToString();
            W32.SystemParametersInfo(0x0014, 0, mValue, 0x0001 | 0x02);
        }

        /// <summary>
        /// The list is rebuilt with Clear, so the selection is saved before and restored after.
        /// Restoring it fires comboBox_SelectionChanged again.
        /// </summary>
        private void refresh()
        {
            object o = comboBox.SelectedItem;
            refresh_playlist();
            comboBox.SelectedItem = o;
        }

        private void button_refresh_Click(object sender, RoutedEventArgs e)
        {
            refresh();
        }

        private void button_add_Click(object sender, RoutedEventArgs e)
        {
            enter_playlist_name epn = new enter_playlist_name();
            if (epn.ShowDialog()==true)
            {
                try
                {
                    // The entered name becomes a folder under wallpapers. A name the file system
                    // rejects throws and shows the failure message.
                    string path = YLLibs.Global.ModulePath + "\\wallpapers\\" + epn.inputname;
                    if (System.IO.Directory.Exists(path) == false)
                    {
                        System.IO.Directory.CreateDirectory(path);
                        refresh_playlist();
                        comboBox.SelectedItem = epn.inputname;
                    }
                    else
                    {
                        MessageBox.Show(App.Lang["listname_already_exist"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(App.Lang["failed_to_create_listname"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void button_del_Click(object sender, RoutedEventArgs e)
        {
            // "Default" is the fallback playlist and cannot be deleted. With no playlist selected
            // there is nothing to delete.
            if (comboBox.SelectedItem == null)
            {
                return;
            }
            if (String.Compare(comboBox.SelectedItem.ToString(), "Default", true) == 0)
            {
                MessageBox.Show(App.Lang["cannot_del_default_list"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (MessageBox.Show(string.Format(App.Lang["confirm_remove_list"], comboBox.Text), App.Lang["AppName"], MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                try
                {
                    // The path is built from comboBox.Text, the name of the selected playlist.
                    string path = YLLibs.Global.ModulePath + "\\wallpapers\\" + comboBox.Text;
                    if (System.IO.Directory.Exists(path) == true)
                    {
                        // The current wallpaper is released before the folder and its files are
                        // deleted.
                        desktopwallpaper_window.mediaElement.Close();
                        desktopwallpaper_window.image.Source = null;
                        System.IO.Directory.Delete(path, true);
                        refresh_playlist();
                        // After deletion, the list falls back to Default, which fires
                        // comboBox_SelectionChanged and plays from it.
                        comboBox.SelectedItem = "Default";
                    }
                    else
                    {
                        MessageBox.Show(App.Lang["list_doesnot_exist"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(string.Format(App.Lang["failed_to_remove_list"], ex.Message), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Changing the playlist shows its files, stores it for the next start, and starts playback
        /// from it.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox.SelectedItem != null)
            {
                refresh_filelist();
                App.RegSettings["selected_playlist"] = comboBox.SelectedItem.ToString();
                play_selectedlist();
            }
        }

        #region 鼠标双击或按下，用于播放选中的图片文件
        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The TextBlock's Tag is read as the file's full path. The delete and rename handlers
            // below read it the same way.
            string filepath = (sender as TextBlock).Tag as System.String;
            play_now(filepath);
        }
        #endregion

        private void dataGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);

                if ((files.Length > 0) && (copyfiles_worker.IsBusy == false))
                {
                    progressPanel.Visibility = System.Windows.Visibility.Visible;
                    // Copying runs on the worker thread. Files dropped while a previous copy is
                    // still running are ignored, as RunWorkerAsync would throw.
                    copyfiles_worker.RunWorkerAsync(new Tuple<MainWindow, string[],string>(this,files,comboBox.Text));
                }
            }
        }

        private void TextBlock_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string filepath = (sender as TextBlock).Tag as System.String;
            try
            {
                // AllDialogs lets the shell show its own confirmation and progress dialogs, and
                // DeletePermanently bypasses the recycle bin. The list is refreshed whether or not
                // the delete worked.
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(filepath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.DeletePermanently);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(App.Lang["failed_to_delfile"], ex.Message), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            refresh_filelist();
        }

        private void TextBlock_MouseDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string filepath = (sender as TextBlock).Tag as System.String;
            string namewithext = System.IO.Path.GetFileName(filepath);
            string inputname = Microsoft.VisualBasic.Interaction.InputBox(App.Lang["rename_prompt"], App.Lang["renamefile"], namewithext, -1, -1);
            // An empty string from InputBox, which is what Cancel returns, leaves the file
            // untouched.
            if (inputname == "")
            {
                return;
            }
            try
            {
                // RenameFile takes only the new name, so the file stays in the same folder.
                Microsoft.VisualBasic.FileIO.FileSystem.RenameFile(filepath, inputname);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(App.Lang["failed_to_renamefile"], ex.Message), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            refresh_filelist();
        }

        private void comboBox_interval_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_interval.SelectedValue != null)
            {
                App.RegSettings["current_interval"] = comboBox_interval.SelectedValue.ToString();
                comboBox_playorders.Visibility = ((double)comboBox_interval.SelectedValue == 0) ? Visibility.Hidden : Visibility.Visible;
                label_playorders.Visibility = comboBox_playorders.Visibility;
            }
        }

        private void comboBox_position_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_stretchmodes.SelectedValue != null)
            {
                // ToString gives the enum name, which Stretch.Parse reads at startup. The new mode
                // is applied at once to both the image and the video.
                App.RegSettings["current_stretch"] = comboBox_stretchmodes.SelectedValue.ToString();
                desktopwallpaper_window.mediaElement.Stretch = (Stretch)comboBox_stretchmodes.SelectedValue;
                desktopwallpaper_window.image.Stretch = (Stretch)comboBox_stretchmodes.SelectedValue;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window, leaving only the tray icon. menuitem_show_Click brings
            // it back.
            if (WindowState == WindowState.Minimized)
                Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            switch (closemode)
            {
                case CLOSEMODE.HIDE:
                    e.Cancel = true;
                    Hide();
                    break;
                case CLOSEMODE.ASK:
                    // DefaultDesktopOnly shows the box on the default desktop, and Cancel is the
                    // default button. Any answer other than OK keeps the window open.
                    if (MessageBox.Show(App.Lang["exitconfirm"], App.Lang["AppName"], MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly) != MessageBoxResult.OK)
                    {
                        e.Cancel = true;
                    }
                    break;
                case CLOSEMODE.FORCE:
                    e.Cancel = false;
                    break;
            }
        }

        private void menuitem_exit_Click(object sender, RoutedEventArgs e)
        {
            // Switching to ASK means the Closing handler asks for confirmation instead of hiding
            // the window.
            closemode = CLOSEMODE.ASK;
            Close();
        }

        private void menuitem_show_Click(object sender, RoutedEventArgs e)
        {
            Show();
            // Resets a minimized state, since Window_StateChanged had hidden the window on
            // minimize.
            WindowState = System.Windows.WindowState.Normal;
        }

        private void menuitem_pause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pause and play affect only video or audio; the exception, if any, is ignored.
                desktopwallpaper_window.mediaElement.Pause();
            }
            catch
            {}
        }

        private void menuitem_play_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                desktopwallpaper_window.mediaElement.Play();
            }
            catch
            {}
        }

        private void menuitem_playnext_Click(object sender, RoutedEventArgs e)
        {
            play_next();
        }

        private void topmenu_exit_Click(object sender, RoutedEventArgs e)
        {
            closemode = CLOSEMODE.ASK;
            Close();
        }

        

        private void HelpTranslateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_translation);
        }

        /// <summary>
        /// Builds one menu entry for each .xml file in the lang folder. The language in use
        /// (langFile, which defaults to English.xml) is disabled. Each entry's icon is a .png with
        /// the same base name, and every entry shares one command instance.
        /// </summary>
        private void load_lang_menu()
        {
            ObservableCollection<data.LangMenuItem> lang_items = new ObservableCollection<data.LangMenuItem>();
            commands.LangMenuItemCommand lmc = new commands.LangMenuItemCommand();
            DirectoryInfo di = new DirectoryInfo(YLLibs.Global.ModulePath + "\\lang\\");
            foreach (FileInfo fi in di.GetFiles("*.xml"))
            {
                bool in_use = (App.RegSettings["langFile", "English.xml"].Equals(fi.Name));
                data.LangMenuItem item = new data.LangMenuItem()
                {
                    FullName = fi.FullName,
                    Name = fi.Name,
                    DisplayName = System.IO.Path.GetFileNameWithoutExtension(fi.Name),
                    Enabled = (!in_use),
                    Command = lmc,
                    IconPath = fi.DirectoryName + "\\" + System.IO.Path.GetFileNameWithoutExtension(fi.Name) + ".png",
                };
                lang_items.Add(item);
            }
            lngCollectContainer.Collection = lang_items;
            HelpTranslateMenuItem.Header = App.Lang["HelpTranslate"];
        }

        private void menuitem_about_Click(object sender, RoutedEventArgs e)
        {
            about ab = new about();
            ab.ShowDialog();
        }

        private void menuitem_playpre_Click(object sender, RoutedEventArgs e)
        {
            play_previous();
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The new volume is stored for play_now and applied to the current media at once.
            App.RegSettings["media_volume"] = slider.Value.ToString();
            desktopwallpaper_window.mediaElement.Volume = slider.Value;
        }

        private void menuitem_mute_Click(object sender, RoutedEventArgs e)
        {
            // Muting toggles only the current element's flag and is not stored.
            desktopwallpaper_window.mediaElement.IsMuted = !desktopwallpaper_window.mediaElement.IsMuted;
        }

       

        private void label_bkcolor_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog clrdlg = new System.Windows.Forms.ColorDialog();
            if (clrdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The colour is written as two hex digits per channel. For example, R=255, G=128,
                // B=0 gives "#FF8000", which ColorConverter then parses back.
                string newcolor = System.String.Format("#{0:X2}{1:X2}{2:X2}", clrdlg.Color.R, clrdlg.Color.G, clrdlg.Color.B);
                App.RegSettings["bkcolor"] = newcolor;
                Color c = (Color)ColorConverter.ConvertFromString(App.RegSettings["bkcolor"]);
                label_bkcolor.Background = new SolidColorBrush(c);
                desktopwallpaper_window.grid.Background = new SolidColorBrush(c);
            }
        }

        private void comboBox_playorders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_playorders.SelectedValue != null)
            {
                // The stored value is "1" or "2" and is read by auto_change_wallpaper.
                App.RegSettings["play_order_mode"] = comboBox_playorders.SelectedValue.ToString();
            }
        }

        private void topmenu_managefiles_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(YLLibs.Global.ModulePath + "\\wallpapers");
        }

        private void topmenu_export_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = App.Lang["selectbackupfolder"] })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string sourcepath = YLLibs.Global.ModulePath + "\\wallpapers";
                    try
                    {
                        // The whole wallpapers tree is copied into the chosen folder. Any error
                        // from the copy is ignored.
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(sourcepath, dialog.SelectedPath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                    }
                    catch
                    { }
                }
            }
        }

        private void topmenu_import_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = App.Lang["selectfoldertorestore"] })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string targetpath = YLLibs.Global.ModulePath + "\\wallpapers";
                    try
                    {
                        // The current wallpaper is released before files in wallpapers may be
                        // overwritten.
                        desktopwallpaper_window.mediaElement.Close();
                        desktopwallpaper_window.image.Source = null;
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(dialog.SelectedPath, targetpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);
                        refresh();
                    }
                    catch
                    {
                        // The playlist view is refreshed even when the copy fails, so folders that
                        // were already copied still show.
                        refresh();
                    }
                }
            }
        }

        private void checkBox_autorun_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_autorun.IsChecked == true)
            {
                // The startup entry is added or removed under a fixed name, the same one the
                // constructor checks.
                tools.autorun_helper.add_startup_item("imDesktop");
            }
            else
            {
                tools.autorun_helper.remove_startup_item("imDesktop");
            }
            // The helpers drop registry errors, so the box shows what the Run key really holds.
            checkBox_autorun.IsChecked = autorun_helper.is_startup_item("imDesktop");
        }

        private void menuitem_contactus_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_contactus);
        }

        private void menuitem_bugreport_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_bugreport);
        }

        private void menuitem_helpmanual_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_help);
        }

        private void menuitem_productpage_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_productpage);
        }

        private void menuitem_register_Click(object sender, RoutedEventArgs e)
        {
            // Opens the registration dialog modally. The window stays open whatever the result.
            buynow bn = new buynow();
            bn.ShowDialog();
        }

        private void button_onlinewallpapers_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_onlinewallpapers);
        }

        private void topmenu_addfiles_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Multiselect = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    String[] files = dialog.FileNames;
                    // Uses the same path as a drop: the progress panel is shown and the copy
                    // worker starts, but only when the worker is idle. Files picked while a copy
                    // is running are ignored.
                    if ((files.Length > 0) && (copyfiles_worker.IsBusy == false))
                    {
                        progressPanel.Visibility = System.Windows.Visibility.Visible;
                        copyfiles_worker.RunWorkerAsync(new Tuple<MainWindow, string[], string>(this, files, comboBox.Text));
                    }
                }
            }
        }

    }
}

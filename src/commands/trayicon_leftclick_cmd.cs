/*
 * Brings the main window back from the tray: mainwindow must be assigned before Execute runs,
 * which shows the window and then restores it from minimized to normal size.
 */
using System;
using System.Windows.Input;

namespace DynamicWallpaper.commands
{
    class trayicon_leftclick_cmd : ICommand
    {
        public MainWindow mainwindow { get; set; }
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            mainwindow.Show();
            mainwindow.WindowState = System.Windows.WindowState.Normal;
        } 
    }
}

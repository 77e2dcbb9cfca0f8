/*
 * Menu command that records the chosen language: Execute takes a LangMenuItem, stores its Name
 * under the langFile setting, then confirms with a localized message naming its DisplayName.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Resources;

namespace DynamicWallpaper.commands
{
    class LangMenuItemCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var item = parameter as data.LangMenuItem;
            App.RegSettings["langFile"]=item.Name;
            MessageBox.Show(string.Format(App.Lang["LangChanged"], item.DisplayName), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

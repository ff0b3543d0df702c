/*
 * Commands of the window-state controls; each takes the window the control sits in.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class WindowStateControlModel : ObservableObject
    {
        /// <summary>
        /// RelayCommand generates MinimizeCommand, MaximizeCommand and CloseCommand, each taking a
        /// Window, so the control passes its host window as CommandParameter.
        /// </summary>
        [RelayCommand]
        public void Minimize(Window window)
        {
            window.WindowState = WindowState.Minimized;
        }

        [RelayCommand]
        public void Maximize(Window window)
        {
            // A maximized window returns to Normal; a Normal or Minimized window becomes
            // Maximized.
            window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        [RelayCommand]
        public void Close(Window window)
        {
            // Close raises Closing first, where a handler may cancel it.
            window.Close();
        }
    }
}

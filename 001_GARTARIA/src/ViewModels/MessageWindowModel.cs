/*
 * Holds the bindable text, title and OK / OK-Cancel button visibilities for a message dialog, with
 * the title defaulting to a generic prompt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class MessageWindowModel : ObservableObject
    {
        [ObservableProperty]
        public string message;
        [ObservableProperty]
        public Visibility okVisibility;
        [ObservableProperty]
        public Visibility okCancelVisibility;

        [ObservableProperty]
        public string windowTitle;

        public MessageWindowModel()
        {
             WindowTitle = "提示";
        }
    }
}

/*
 * Holds view state for the account page, which is only whether store-related content is visible.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class AccountPageModel:ObservableObject
    {
        [ObservableProperty] public Visibility storeVisibility;
        public AccountPageModel()
        {
            // Starts Collapsed, so bound content stays hidden until StoreVisibility is set to
            // another value, which raises a change notification.
            this.StoreVisibility = Visibility.Collapsed;
        }
    }
}

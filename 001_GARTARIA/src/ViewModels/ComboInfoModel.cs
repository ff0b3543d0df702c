/*
 * Holds one plan's fields as change-notifying properties and announces the plan through the shared
 * weak-reference messenger after a confirmed edit or on selection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.ValueChangedMessages;
using System;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class ComboInfoModel : ObservableObject
    {
        [ObservableProperty]
        public Guid id;

        [ObservableProperty]
        public string name;

        [ObservableProperty]
        public int month;

        [ObservableProperty]
        public decimal price;

        [RelayCommand]
        public void Edit(Window owner)
        {
            Combo_EditWindow combo_EditWindow = new Combo_EditWindow(this);
            combo_EditWindow.Owner = owner;
            // ShowDialog blocks until the window closes; only an explicit true sends the message,
            // so false or null announce nothing.
            var result = combo_EditWindow.ShowDialog();
            if (result == true)
            {
                WeakReferenceMessenger.Default.Send(new ComboInfoModelChangedMessage(this));
            }
        }

        [RelayCommand]
        public void Selected()
        {
            // Same message type as a confirmed edit, sent unconditionally.
            WeakReferenceMessenger.Default.Send(new ComboInfoModelChangedMessage(this));
        }
    }
}

/*
 * Holds one shelf row's name and book count, and opens a modal edit dialog owned by the given
 * window for that row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.ValueChangedMessages;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class BookShelfInfoModel : ObservableObject
    {
        [ObservableProperty] public string bookShelf;
        [ObservableProperty] public int count;


        [RelayCommand]
        public void Edit(Window owner)
        {
            Window window = new BookShelf_EditWindow(this) { Owner = owner };
            bool? result = window.ShowDialog();
            if (result == true)
            {
                // Sent only when the dialog returns true, carrying this same row instance.
                WeakReferenceMessenger.Default.Send(new BookShelfInfoChangedMessage(this));
            }
        }
    }
}

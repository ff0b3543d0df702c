/*
 * Tracks a list's page number and page size and broadcasts itself through the weak-reference
 * messenger after each previous, next or jump command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.ValueChangedMessages;
using System.Collections.ObjectModel;

namespace GARTARIA.ViewModels
{
    public partial class ListPageControlModel : ObservableObject
    {
        [ObservableProperty]
        public int? pageNumber;

        [ObservableProperty]
        public int? pageSize;

        [ObservableProperty]
        public ObservableCollection<PageSizeModel> pageSizeList;

        public ListPageControlModel()
        {
            PageNumber = 1;
            PageSize = 20;
            // The starting size of 20 matches the first of the three choices.
            PageSizeList = new ObservableCollection<PageSizeModel>() { new PageSizeModel { PageSize = 20 }, new PageSizeModel { PageSize = 50 }, new PageSizeModel { PageSize = 100 } };
        }

        [RelayCommand]
        public void PrevPage()
        {
            // Page 1 is the floor, and a null PageNumber also fails this test; the message is sent
            // either way.
            if (PageNumber > 1)
            {
                PageNumber = PageNumber - 1;
            }
            WeakReferenceMessenger.Default.Send(new ListPageControlModelChangedMessage(this));
        }

        [RelayCommand]
        public void NextPage()
        {
            // No upper bound is checked; a null PageNumber stays null.
            PageNumber = PageNumber + 1;
            WeakReferenceMessenger.Default.Send(new ListPageControlModelChangedMessage(this));
        }

        [RelayCommand]
        public void Jump()
        {
            // Changes nothing, broadcasting the current values as they stand.
            WeakReferenceMessenger.Default.Send(new ListPageControlModelChangedMessage(this));
        }
    }

    public partial class PageSizeModel  : ObservableObject
    {
        [ObservableProperty]
        public int? pageSize;
    }
}

/*
 * Holds one catalogue entry as bindable properties and carries the edit and delete commands for
 * it. Edit opens the add window on this same instance and, when the dialog is confirmed,
 * broadcasts a changed message. Delete asks first and refuses while any rent record refers to the
 * book. Otherwise it removes the book's stock rows, then the book row, and broadcasts the same
 * message so other views can refresh.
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
    public partial class BookInfoModel : ObservableObject
    {
        [ObservableProperty]
        public Guid id;

        #region BookInfo


        [ObservableProperty]
        public string? iSBN;

        [ObservableProperty]
        public string? name;

        [ObservableProperty]
        public string? pic;

        [ObservableProperty]
        public string? url;

        [ObservableProperty]
        public string? author;

        [ObservableProperty]
        public string? press;

        [ObservableProperty]
        public string? pages;

        [ObservableProperty]
        public string? year;

        [ObservableProperty]
        public string? bookShelf;

        [ObservableProperty]
        public int count;

        [ObservableProperty]
        public Guid storeId;

        [ObservableProperty]
        public DateTime cTime;

        #endregion

        [RelayCommand]
        public void Edit(Window owner)
        {
            // The window is given this instance; a false or null result (closed or cancelled)
            // sends no message.
            bool? result = new Book_AddWindow(this) { Owner = owner }.ShowDialog();
            if (result == true)
            {
                WeakReferenceMessenger.Default.Send(new BookInfoModelChangedMessage(this));
            }
        }

        [RelayCommand]
        public async Task Delete(Window owner)
        {


            if (!MessageWindowHelper.Show(owner, $"确定要删除{Name}吗?", true))
            {
                return;
            }
            using var db = SqlSugarClientHelper.NewSqlSugarClient();

            // Each rent's BookId is projected into Id so the test compares it with this entry's
            // Id; a single matching rent blocks the delete.
            var bookIsUsed = await db.Queryable<UserRents>()
                .Select(d => new BookInfoModel { Id = d.BookId })
                .AnyAsync(d => d.Id == Id);
            if (bookIsUsed)
            {
                MessageWindowHelper.Show(owner, "资源被占用，无法删除！", false);
                return;
            }

            // Stock rows are loaded and deleted before the book row, so the book's stock records
            // go with it.
            var bookStocks = await db.Queryable<BookStocks>().Where(d => d.BookId == Id).ToListAsync();
            await db.Deleteable(bookStocks).ExecuteCommandAsync();


            await db.Deleteable<Books>(Id).ExecuteCommandAsync();



            // Listeners receive this instance even though its row is gone, so they can drop it
            // from their lists.
            WeakReferenceMessenger.Default.Send(new BookInfoModelChangedMessage(this));
        }
    }
}

/*
 * Models one loan row for a data grid, with its fields filled by a database projection. Two
 * computed properties, SellVisibility and WarningColor, derive the row's display state from RTime
 * and ERTime. The Sell command reloads the member and this same open loan from the database and
 * closes the connection. It then passes both to Operate_InBookWindow as a modal dialog. A dialog
 * result of true is broadcast through WeakReferenceMessenger with this row as the payload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using System.Windows;
using SqlSugar;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace GARTARIA.ViewModels
{
    public partial class UserRentInfoModel : ObservableObject
    {
        [ObservableProperty]
        public Guid id;

        [ObservableProperty]
        public Guid bookId;

        [ObservableProperty]
        public Guid accountId;

        [ObservableProperty]
        public string? bookName;

        [ObservableProperty]
        public string? bookISBN;

        [ObservableProperty]
        public string? account;

        [ObservableProperty]
        public Guid userId;

        [ObservableProperty]
        public string? userName;

        [ObservableProperty]
        public string? userIC;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public int count;

        [ObservableProperty]
        public DateTime lTime;

        [ObservableProperty]
        public DateTime? rTime;

        [ObservableProperty]
        public DateTime eRTime;

        [ObservableProperty]
        public decimal? amount;

        [ObservableProperty]
        public decimal eAmount;

        /// <summary>
        /// Neither computed property raises its own change notification, so bindings to them keep
        /// the old value until the row is rebuilt or re-bound, even if RTime changes.
        /// </summary>
        public Visibility SellVisibility => RTime == null ? Visibility.Visible : Visibility.Collapsed;

        public string WarningColor
        {
            get
            {
                // Returned loans always stay black, whatever their due time.
                if (RTime == null)
                {
                    // ERTime keeps its time of day while Today is midnight, so a loan due
                    // yesterday at 23:00 is already overdue.
                    if (ERTime < DateTime.Today)
                    {
                        return "#FF0000";
                    }
                    else if (ERTime < DateTime.Today.AddDays(7))
                    {
                        return "#EE9410";
                    }
                    else
                    {
                        return "#000000";
                    }
                }
                else
                {
                    return "#000000";
                }
            }
        }

        [RelayCommand]
        public async Task Sell(Window owner)
        {
            UserInfoModel user;
            IList<UserRentInfoModel> userRents;
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // FirstAsync with a predicate gives null when no member matches UserId, which the
                // check below relies on.
                user = await db.Queryable<Users>().Select(d => new UserInfoModel
                {
                    Id = d.Id,
                    IC = d.IC,
                    Note = d.Note,
                    Pic = d.Pic,
                    Balance = d.Balance,
                    CTime = d.CTime,
                    Expire = d.Expire,
                    Name = d.Name,
                    Phone = d.Phone,
                    Sex = d.Sex
                }).FirstAsync(d => d.Id == UserId);
                if (user == null)
                {
                    MessageWindowHelper.Show(App.Current.MainWindow, "没有查到会员信息！", false);
                    return;
                }

                // This loan is fetched again by Id rather than reused from this row. It must
                // belong to a book of the session's store and still have no return time, so a loan
                // returned in the meantime gives an empty list.
                userRents = await db.Queryable<UserRents>()
                    .LeftJoin<Books>((s, b) => s.BookId == b.Id)
                    .LeftJoin<Accounts>((s, b, a) => s.AccountId == a.Id)
                    .LeftJoin<Users>((s, b, a, u) => s.UserId == u.Id)
                    .Where((s, b, a, u) => b.StoreId == App.Session.StoreId)
                    .Where((s, b, a, u) => s.Id == Id)
                    .Where((s, b, a, u) => s.RTime == null)
                    .Select((s, b, a, u) => new UserRentInfoModel
                    {
                        Id = s.Id,
                        Account = a.Account,
                        AccountId = s.AccountId,
                        BookId = s.BookId,
                        BookISBN = b.ISBN,
                        BookName = b.Name,
                        Count = s.Count,
                        LTime = s.LTime,
                        Note = s.Note,
                        UserId = s.UserId,
                        Amount = s.Amount,
                        EAmount = s.EAmount,
                        ERTime = s.ERTime,
                        RTime = s.RTime,
                        UserIC = u.IC,
                        UserName = u.Name
                    }).ToListAsync();
                if (userRents.Count == 0)
                {
                    MessageWindowHelper.Show(App.Current.MainWindow, "没有查到借书记录！", false);
                    return;
                }
            }

            // The connection is already disposed here, so the dialog only receives the loaded
            // objects.
            bool? result = new Operate_InBookWindow(user, userRents, true){ Owner = Application.Current.MainWindow }.ShowDialog();
            if (result == true)
            {
                // Only a confirmed dialog notifies other screens. Cancelling or closing leaves
                // them untouched.
                WeakReferenceMessenger.Default.Send(new UserRentInfoModelChangedMessage(this));
            }
        }
    }
}

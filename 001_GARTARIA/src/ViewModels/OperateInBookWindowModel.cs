/*
 * Records the return of a rented book, or its resale in place of a return, for one user. It loads
 * the book matching SearchKey and the store's rent price, then derives rental days, overdue days
 * and an expected charge from the three dates, the count and the price, and proposes that charge
 * as Amount. OK validates the input and checks the user's balance. It then debits the balance,
 * restocks the book unless it was resold, closes the open rent record and writes trade and
 * operation records, all in one transaction. While the window is open the model listens for
 * book-changed messages, and WindowClosed must unregister it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using NLog;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class OperateInBookWindowModel : ObservableValidator
    {
        /// <summary>
        /// Starts with today's dates, a count of 1 and a placeholder book, so bindings show labels
        /// before any query runs.
        /// </summary>
        public OperateInBookWindowModel()
        {
            WindowTitle = "还书";
            LTime = DateTime.Today;
            ERTime = DateTime.Today;
            RTime = DateTime.Today;
            Count = 1;
            Book = new BookInfoModel()
            {
                ISBN = "ISBN",
                Name = "书名",
                Author = "作者",
                Press = "出版社",
                BookShelf = "书架"
            };
        }
        [ObservableProperty]
        public UserInfoModel user;
        [ObservableProperty]
        public System.Collections.ObjectModel.ObservableCollection<UserRentInfoModel> userRents;
        private DateTime eRTime;
        private DateTime rTime;
        private DateTime lTime;
        private int count;
        private decimal price;
        /// <summary>
        /// The derived properties have no backing fields and are computed on read, so each setter
        /// raises change notifications for the ones that depend on it.
        /// </summary>
        public DateTime ERTime { get => eRTime; set { SetProperty(ref eRTime, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); } }
        public DateTime RTime { get => rTime; set { SetProperty(ref rTime, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); OnPropertyChanged(nameof(ExpireDay)); } }
        public DateTime LTime { get => lTime; set { SetProperty(ref lTime, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); OnPropertyChanged(nameof(ExpireDay)); } }

        [Range(1, 100, ErrorMessage = "借阅数量必须在1-100之间")]
        public int Count { get => count; set { SetProperty(ref count, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); } }
        /// <summary>
        /// Counts both end days, e.g. LTime on the 1st and ERTime on the 3rd gives Ceiling(2) + 1 =
        /// 3. If ERTime is earlier than LTime the result can be zero or negative.
        /// </summary>
        public int RentDay { get => Convert.ToInt32(Math.Ceiling((ERTime - LTime).TotalDays) + 1); }
        /// <summary>
        /// Whole days past the expected return date, e.g. RTime on the 5th and ERTime on the 3rd
        /// gives 2. An early return gives a negative value, which lowers the proposed Amount.
        /// </summary>
        public int ExpireDay { get => Convert.ToInt32(Math.Floor((RTime - ERTime).TotalDays)); }
        public decimal Price { get => price; set { SetProperty(ref price, value); OnPropertyChanged(nameof(EAmount)); } }
        /// <summary>
        /// Yields 0 when the day count or Count is below 1. Otherwise, e.g. Price 0.50, RentDay 3
        /// and Count 2 give 3.00.
        /// </summary>
        public decimal EAmount { get => RentDay >= 1 && Count >= 1 ? Price * RentDay * Count : 0.00M; }

        [Range(typeof(decimal), "0.00", "100000.00", ErrorMessage = "实收金额必须为大于等于0.00且小于100000.00")]
        [ObservableProperty]
        public decimal amount;
        [ObservableProperty]
        public string searchKey;
        [ObservableProperty]
        public bool isSell;
        [ObservableProperty]
        public bool isSellEnabled;
        [ObservableProperty]
        public string note;
        [ObservableProperty]
        public BookInfoModel book;
        [ObservableProperty]
        public string windowTitle;
        [RelayCommand]
        public async Task WindowLoaded(Window owner)
        {
            await QueryBookAsync();
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
                Price = (await db.Queryable<Stores>().FirstAsync(d => d.Id == App.Session.StoreId)).RentPrice;
            // The proposed charge adds overdue days at the plain price, not multiplied by Count,
            // e.g. 3.00 + 2 * 0.50 = 4.00.
            Amount = EAmount + ExpireDay * Price;
            // Each book-changed message opens the edit dialog for the current book and re-queries
            // it only if the dialog is confirmed.
            WeakReferenceMessenger.Default.Register<BookInfoModelChangedMessage>(this, async (r, message) =>
            {
                if (new Book_AddWindow(book) { Owner = owner }.ShowDialog() == true)
                    await QueryBookAsync();
            });
        }
        [RelayCommand]
        public void WindowClosed()
        {
            // Stops the messenger from running the handler registered in WindowLoaded once the
            // window is gone.
            WeakReferenceMessenger.Default.Unregister<BookInfoModelChangedMessage>(this);
        }
        [RelayCommand]
        public async Task UserRentSelected()
        {
            // Takes the first rent whose ISBN equals SearchKey. It does nothing if there is none
            // or the list is null, and it does not recompute Amount.
            var userRent = UserRents?.FirstOrDefault(d => d.bookISBN == SearchKey);
            if (userRent == null) return;
            Note = userRent.Note;
            LTime = userRent.LTime;
            ERTime = userRent.ERTime;
            RTime = DateTime.Today;
            await QueryBookAsync();
        }
        [RelayCommand]
        public void RTimeSelected()
        {
            Amount = EAmount + ExpireDay * Price;
        }
        [RelayCommand]
        public async Task OK(Window owner)
        {
            // With validateAllProperties set to true, the Range rules on Count and Amount are
            // checked, and only the first error is shown.
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(this, new ValidationContext(this), results, true))
            {
                MessageWindowHelper.Show(owner, results.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
                return;
            }
            // Compares dates only, so times of day cannot block a same-day return.
            if (RTime.Date < LTime.Date)
            {
                MessageWindowHelper.Show(owner, "实际归还日期不能小于借出日期", false);
                return;
            }
            // Created before the transaction so the print window can find the trade after the
            // commit.
            var userTradeId = Guid.NewGuid();
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                var user = await db.Queryable<Users>().FirstAsync(d => d.Id == User.Id);
                // When the balance is too low, opens the recharge dialog with the needed amount
                // and stops, so nothing is written.
                if (user.Balance < Amount)
                {
                    new Operate_RechargeWindow(User, Amount) { Owner = owner }.ShowDialog();
                    return;
                }
                user.Balance -= Amount;
                var book = await db.Queryable<Books>().FirstAsync(d => d.Id == Book.Id);
                // Takes the stock from the database as the before value for the stock note, e.g.
                // stock 4 and Count 2 become 6 with the note "4 → 6". A resale leaves the stock at
                // 4.
                Book.Count = book.Count;
                book.Count = Book.Count + (IsSell ? 0 : Count);
                // Finds the rent of this book by this user that has no return time yet.
                var userRent = await db.Queryable<UserRents>().Where(d => d.BookId == Book.Id).Where(d => d.UserId == User.Id).FirstAsync(d => d.RTime == null);
                userRent.RTime = RTime;
                userRent.Amount = Amount;
                userRent.Note = (IsSell ? "[已转售]" : "") + Note;
                try
                {
                    db.BeginTran();
                    await db.Updateable(user).ExecuteCommandAsync();
                    await db.Updateable(book).ExecuteCommandAsync();
                    await db.Updateable(userRent).ExecuteCommandAsync();
                    // The trade amount is negative because it is a debit, and Balance holds the
                    // balance after the debit.
                    var userTrade = new UserTrades { AccountId = App.Session.AccountId, Id = userTradeId, Note = Note, UserId = user.Id, StoreId = (Guid)App.Session.StoreId, Amount = -Amount, Balance = user.Balance, Type = IsSell ? "转售" : "借阅", CTime = DateTime.Now };
                    await db.Insertable(userTrade).ExecuteCommandAsync();
                    if (!IsSell)
                    {
                        await db.Insertable(new BookStocks { Id = Guid.NewGuid(), AccountId = App.Session.AccountId, BookId = book.Id, Count = Count, CTime = DateTime.Now, Note = $"归还图书（{Book.Count} → {book.Count}）", UserId = User.Id }).ExecuteCommandAsync();
                        await db.Insertable(new UserOperates { Id = Guid.NewGuid(), UserId = user.Id, StoreId = (Guid)App.Session.StoreId, AccountId = App.Session.AccountId, Amount = Amount, Count = Count, Desc = $"图书归还（{LTime:yyyy-MM-dd}→{RTime:yyyy-MM-dd}）；{book?.Name}（{book?.ISBN}）", Operate = "还书", OTime = DateTime.Now }).ExecuteCommandAsync();
                    }
                    else
                    {
                        await db.Insertable(new UserOperates { Id = Guid.NewGuid(), UserId = user.Id, StoreId = (Guid)App.Session.StoreId, AccountId = App.Session.AccountId, Amount = Amount, Count = Count, Desc = $"图书转售（{LTime:yyyy-MM-dd}→{RTime:yyyy-MM-dd}）；{book?.Name}（{book?.ISBN}）", Operate = "转售", OTime = DateTime.Now }).ExecuteCommandAsync();
                    }
                    // Reads the trade back because its Index, which this code never sets, is
                    // needed for the order number.
                    userTrade = await db.Queryable<UserTrades>().Where(d => d.Id == userTrade.Id).FirstAsync();
                    // Joins "1", UserIndex in 4 digits, StoreIndex in 3 digits, today as yyMMdd
                    // and Index in 6 digits. For example, UserIndex 12, StoreIndex 3 and Index 57
                    // give 1, 0012, 003, the date and 000057.
                    userTrade.OrderNumber = $"1{App.UserIndex:d4}{App.Session.StoreIndex:d3}{DateTime.Today:yyMMdd}{userTrade.Index:d6}";
                    await db.Updateable(userTrade).ExecuteCommandAsync();
                    db.CommitTran();
                }
                catch (Exception e)
                {
                    // Undoes every update and insert from this attempt, logs the error and keeps
                    // the dialog open.
                    db.RollbackTran();
                    LogManager.GetCurrentClassLogger().Error(e);
                    MessageWindowHelper.Show(owner, "操作失败，请稍后再试！", false);
                    return;
                }
            }
            MessageWindowHelper.Show(owner, "还书成功！", false);
            if (App.Session.StorePrint)
                new PrintWindow(userTradeId) { Owner = owner }.ShowDialog();
            // Setting DialogResult closes the dialog and reports success to its caller.
            owner.DialogResult = true;
        }
        private async Task QueryBookAsync()
        {
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
                Book = await db.Queryable<Books>().Where(d => d.ISBN == SearchKey).Select(d => new BookInfoModel { Id = d.Id, Name = d.Name, ISBN = d.ISBN, Author = d.Author, BookShelf = d.BookShelf, Pages = d.Pages, Pic = d.Pic, Press = d.Press, Url = d.Url, Count = d.Count, Year = d.Year, StoreId = d.StoreId }).FirstAsync();
            // Falls back to the placeholder when no book matches SearchKey, so the view never
            // binds to null.
            Book ??= new BookInfoModel { ISBN = "ISBN", Name = "书名", Author = "作者", Press = "出版社", BookShelf = "书架" };
        }
    }
}

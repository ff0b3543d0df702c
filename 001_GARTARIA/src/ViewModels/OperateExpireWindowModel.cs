/*
 * Drives a membership renewal dialog. Loading fetches the combos ordered by month and subscribes
 * to combo-change messages, which fill Month and Amount. OK validates the input and reloads the
 * user to check the balance. It then deducts the amount, extends the expiry, and writes a trade
 * and an operation record in one transaction. WindowLoaded registers the subscription and
 * WindowClosed removes it, so the two must be paired.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class OperateExpireWindowModel : ObservableValidator
    {
        [ObservableProperty]
        public UserInfoModel user;
        /// <summary>
        /// Backing field for the hand-written Month property below, kept out of the generator so
        /// that setting Month can also notify Expire.
        /// </summary>
        public int month;
        [ObservableProperty]
        [Range(0.00, 100000.00, ErrorMessage = "金额必须为大于等于0.00且小于100000.00")]
        public decimal amount;
        [ObservableProperty]
        public string note;

        [ObservableProperty]
        public string windowTitle;
        [ObservableProperty]
        public ObservableCollection<ComboInfoModel> combos;

        public OperateExpireWindowModel()
        {
            WindowTitle = "续期";
        }

        [Range(1, 100, ErrorMessage = "续期时长必须为大于等于1且小于100")]
        public int Month
        {
            get => month;
            set
            {
                SetProperty(ref month, value);
                // Expire is computed from Month, so bindings to it only refresh because of this
                // notification.
                OnPropertyChanged("Expire");
            }
        }

        /// <summary>
        /// AddMonths clamps to the end of a shorter month, so an expiry on the 31st renewed for one
        /// month lands on the 28th, 29th or 30th.
        /// </summary>
        public DateTime Expire => User == null ? DateTime.Today : User.Expire.AddMonths(Month);

        [RelayCommand]
        public async Task WindowLoaded()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            var items = await db.Queryable<Combos>().OrderBy(d=>d.Month).Select(d => new ComboInfoModel
            {
                Id = d.Id,
                Month = d.Month,
                Name = d.Name,
                Price = d.Price
            }).ToListAsync();
            Combos = new(items);
            // Each combo message overwrites both Month and Amount; going through the Month setter
            // keeps Expire in step.
            WeakReferenceMessenger.Default.Register<ComboInfoModelChangedMessage>(this, (r, message) =>
            {
                Month = message.Value.Month;
                Amount = message.Value.Price;
            });
        }

        [RelayCommand]
        public void WindowClosed()
        {
            WeakReferenceMessenger.Default.Unregister<ComboInfoModelChangedMessage>(this);
        }

        [RelayCommand]
        public async Task OK(Window owner)
        {
            ICollection<ValidationResult> results = new List<ValidationResult>();
            // Passing true checks every property attribute, including the Range rules on Amount
            // and Month, though only the first error is shown.
            var isValid = Validator.TryValidateObject(this, new ValidationContext(this), results, true);
            if (isValid == false)
            {
                MessageWindowHelper.Show(owner, results.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
                return;
            }
            // Created outside the transaction so the print window after the try block can still
            // find this trade.
            var userTradeId = Guid.NewGuid();
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Reads the stored balance rather than trusting the bound User, which may be stale.
            var user = await db.Queryable<Users>().FirstAsync(d => d.Id == User.Id);
            if (user.Balance < Amount)
            {
                // An insufficient balance opens a recharge dialog seeded with the needed amount
                // and abandons the renewal, leaving this dialog open.
                var opRechargeWindow = new Operate_RechargeWindow(User, Amount)
                {
                    Owner = owner
                };
                opRechargeWindow.ShowDialog();
                return;
            }
            var oldExpire = user.Expire;
            user.Balance -= Amount;
            // Uses the computed Expire, which is based on the bound User's expiry rather than the
            // freshly loaded one.
            user.Expire = Expire;
            try
            {
                db.BeginTran();
                await db.Updateable(user).ExecuteCommandAsync();
                var userTrade = new UserTrades
                {
                    AccountId = App.Session.AccountId,
                    Amount = -Amount,
                    Balance = user.Balance,
                    CTime = DateTime.Now,
                    Id = userTradeId,
                    Note = Note,
                    StoreId = App.Session.StoreId.Value,
                    Type = "续期",
                    UserId = user.Id,
                    OrderNumber=""
                };
                await db.Insertable(userTrade).ExecuteCommandAsync();
                await db.Insertable(new UserOperates
                {
                    Id = Guid.NewGuid(),
                    UserId = user.Id,
                    StoreId = App.Session.StoreId.Value,
                    AccountId = App.Session.AccountId,
                    Amount = Amount,
                    Count = Month,
                    Desc = $"会员到期（{oldExpire:yyyy-MM-dd}→{user.Expire:yyyy-MM-dd}）",
                    Operate = "续期",
                    OTime = DateTime.Now
                }).ExecuteCommandAsync();
                // Re-read after insert so the stored Index is available for the order number.
                userTrade = await db.Queryable<UserTrades>().Where(d => d.Id == userTrade.Id).FirstAsync();
                // Concatenates 1, UserIndex padded to 4, StoreIndex to 3, today's yyMMdd and Index
                // to 6; UserIndex 7, StoreIndex 12, Index 345 gives 10007012, the date, then
                // 000345.
                userTrade.OrderNumber = $"1{App.UserIndex:d4}{App.Session.StoreIndex:d3}{DateTime.Today:yyMMdd}{userTrade.Index:d6}";
                await db.Updateable(userTrade).ExecuteCommandAsync();

                db.CommitTran();
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                NLog.LogManager.GetCurrentClassLogger().Error(ex);
                MessageWindowHelper.Show(owner, "操作失败，请稍后再试！", false);
                return;
            }
            MessageWindowHelper.Show(owner, "续期成功！", false);
            if (App.Session.StorePrint)
            {
                var printWindow = new PrintWindow(userTradeId)
                {
                    Owner = owner
                };
                printWindow.ShowDialog();
            }
            // Setting DialogResult closes the modal dialog and reports success to whoever opened
            // it.
            owner.DialogResult = true;
        }
    }
}

/*
 * A bindable member record whose Expire value drives three derived display properties: card type,
 * colour and remaining-days text. Edit hands this same instance to the edit dialog, and broadcasts
 * a change message only when the dialog is confirmed. Delete asks for confirmation, then checks
 * four usage tables in one union query, and deletes the member only if none reference it,
 * broadcasting afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class UserInfoModel : ObservableObject
    {
        [ObservableProperty]
        public Guid id;
        [ObservableProperty]
        public string iC;
        [ObservableProperty]
        public string name;
        [ObservableProperty]
        public string phone;
        [ObservableProperty]
        public string sex;
        [ObservableProperty]
        public string pic;
        [ObservableProperty]
        public string note;
        [ObservableProperty]
        public DateTime cTime;

        /// <summary>
        /// The full DateTime is compared with midnight today, so any expiry falling on today still
        /// counts as a membership card.
        /// </summary>
        public string ICType => Expire >= DateTime.Today ? "会员卡" : "计时卡";

        public string ICTypeColor => Expire >= DateTime.Today ? "#07C160" : "#1871AF";

        private DateTime expire;
        public DateTime Expire
        {
            get => expire;
            // The setter raises notifications for the three derived properties, otherwise bound
            // views would keep showing a stale type, colour and text; they are raised on every
            // set.
            set
            {
                SetProperty(ref expire, value);
                OnPropertyChanged(nameof(ICType));
                OnPropertyChanged(nameof(ICTypeColor));
                OnPropertyChanged(nameof(ExpireText));
            }
        }

        /// <summary>
        /// Example: with Expire three days after today at midnight, the difference is 3.0 days and
        /// f0 prints 3; 2.75 days would also print 3.
        /// </summary>
        public string ExpireText => Expire >= DateTime.Today
            ? $"{Expire:yyyy-MM-dd}({(Expire - DateTime.Today).TotalDays:f0}天)"
            : "-";

        [ObservableProperty]
        public decimal balance;

        [ObservableProperty]
        public Guid storeId;
        [ObservableProperty]
        public string? storeName;


        [RelayCommand]
        public void Edit(Window? owner)
        {
            var window = new User_AddWindow(this)
            {
                Owner = owner
            };
            // ShowDialog returns a nullable bool, so false and null both skip the message.
            var result = window.ShowDialog();
            if (result == true)
            {
                WeakReferenceMessenger.Default.Send(new UserInfoModelChangedMessage(this));
            }
        }
        [RelayCommand]
        public async Task Delete(Window? owner)
        {
            if (MessageWindowHelper.Show(owner, $"确定要删除{Name}吗?", true))
            {
                using (var db = SqlSugarClientHelper.NewSqlSugarClient())
                {
                    // Each table's UserId is projected into Id so that AnyAsync can test one
                    // column across all four sources; any match blocks the delete.
                    if (await db.UnionAll(db.Queryable<UserOperates>().Select(d => new UserInfoModel() { Id = d.UserId }),
                        db.Queryable<UserRents>().Select(d => new UserInfoModel() { Id = d.UserId }),
                        db.Queryable<UserTimes>().Select(d => new UserInfoModel() { Id = d.UserId }),
                        db.Queryable<UserTrades>().Select(d => new UserInfoModel() { Id = d.UserId }))
                        .AnyAsync(d => d.Id == this.Id))
                    {
                        MessageWindowHelper.Show(owner, "资源被占用，无法删除！", false);
                        return;
                    }

                    await db.Deleteable<Users>(this.Id).ExecuteCommandAsync();
                }
                // Reached only after a successful delete.
                WeakReferenceMessenger.Default.Send(new UserInfoModelChangedMessage(this));
            }
        }
    }
}

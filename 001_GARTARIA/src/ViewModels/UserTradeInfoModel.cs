/*
 * One row of the member trade list: a balance change with the member and the account joined.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GARTARIA.ViewModels
{
    public partial class UserTradeInfoModel : ObservableObject
    {
        [ObservableProperty]
        public Guid id;

        [ObservableProperty]
        public Guid userId;

        /// <summary>
        /// UserName and UserIC come from a left join on the member, so they are null when that
        /// member row is missing.
        /// </summary>
        [ObservableProperty]
        public string? userName;

        [ObservableProperty]
        public string? userIC;

        [ObservableProperty]
        public Guid accountId;

        /// <summary>
        /// Account comes from a left join too, so it is null when the account row is missing.
        /// </summary>
        [ObservableProperty]
        public string? account;

        [ObservableProperty]
        public decimal amount;

        /// <summary>
        /// Balance is copied from the trade row itself, not read from the member's current balance.
        /// </summary>
        [ObservableProperty]
        public decimal balance;

        [ObservableProperty]
        public string? type;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public DateTime cTime;

        /// <summary>
        /// OrderNumber can be null; a trade without one can still be found by the member's IC or
        /// name.
        /// </summary>
        [ObservableProperty]
        public string? orderNumber;
    }
}

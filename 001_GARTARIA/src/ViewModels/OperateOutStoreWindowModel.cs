/*
 * Holds the leave form. TimeHour counts the hours stayed, a started hour as a whole one, and
 * EAmount is TimeHour times the store's TimePrice; setting ITime, OTime or TimePrice notifies both.
 * Amount is what is taken, which the window starts at EAmount.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA.ViewModels
{
    public partial class OperateOutStoreWindowModel : ObservableValidator
    {
        public OperateOutStoreWindowModel()
        {
            WindowTitle = "离场";
        }

        [ObservableProperty]
        public UserInfoModel? user;

        private DateTime iTime;
        private DateTime oTime;
        private decimal timePrice;

        public DateTime ITime { get => iTime; set { SetProperty(ref iTime, value); OnPropertyChanged(nameof(TimeHour)); OnPropertyChanged(nameof(EAmount)); } }
        public DateTime OTime { get => oTime; set { SetProperty(ref oTime, value); OnPropertyChanged(nameof(TimeHour)); OnPropertyChanged(nameof(EAmount)); } }
        public decimal TimePrice { get => timePrice; set { SetProperty(ref timePrice, value); OnPropertyChanged(nameof(EAmount)); } }
        public int TimeHour { get => Convert.ToInt32(Math.Ceiling((OTime - ITime).TotalHours)); }
        public decimal EAmount { get => TimeHour * TimePrice; }

        [Range(typeof(decimal), "0.00", "100000.00", ErrorMessage = "实收金额必须为大于等于0.00且小于100000.00")]
        [ObservableProperty]
        public decimal amount;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public string? windowTitle;
    }
}

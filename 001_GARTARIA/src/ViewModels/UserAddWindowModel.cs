/*
 * Backs the add-member form. Data-annotation rules on the input fields are checked through
 * ObservableValidator. The Expire setter also raises change notices for the derived ICType,
 * ICTypeColor and ExpireText, so views bound to them refresh together. The constructor sets an
 * expiry of yesterday, so a new member starts as a timed card showing "-".
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA.ViewModels
{
    public partial class UserAddWindowModel : ObservableValidator
    {
        /// <summary>
        /// An empty string matches the digits-only pattern, so Required is what rejects a blank
        /// card number.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "IC卡号必填")]
        [StringLength(20, MinimumLength = 6, ErrorMessage = "IC卡号长度6-20位字符")]
        [RegularExpression(@"^[0-9]*$", ErrorMessage = "IC卡号只能输入数字")]
        public string? iC;

        [ObservableProperty]
        [Required(ErrorMessage = "姓名必填")]
        [StringLength(20, ErrorMessage = "姓名长度不能超过20个字符")]
        public string? name;

        [ObservableProperty]
        [StringLength(20, ErrorMessage = "手机长度不能超过20个字符")]
        public string? phone;

        [ObservableProperty]
        [StringLength(10, ErrorMessage = "性别长度不能超过10个字符")]
        public string? sex;

        [ObservableProperty]
        public string? pic;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public DateTime cTime;

        /// <summary>
        /// This field is written by hand rather than generated so that its setter can notify the
        /// dependent properties.
        /// </summary>
        private DateTime expire;

        [ObservableProperty]
        public decimal balance;

        [ObservableProperty]
        public Guid storeId;

        [ObservableProperty]
        public string? windowTitle;

        [ObservableProperty]
        public ObservableCollection<SexModel> sexCollection;

        public string ICType
        {
            get
            {
                // The comparison is strict, so a card that expires today still counts as a member
                // card.
                return Expire < DateTime.Today ? "计时卡" : "会员卡";
            }
        }

        public string ICTypeColor
        {
            get
            {
                return Expire < DateTime.Today ? "#1871AF" : "#07C160";
            }
        }

        public DateTime Expire
        {
            get { return expire; }
            // The three extra notices are raised on every set, even when SetProperty finds the
            // value unchanged.
            set { SetProperty(ref expire, value); OnPropertyChanged("ICType"); OnPropertyChanged("ICTypeColor"); OnPropertyChanged("ExpireText"); }
        }

        public string ExpireText
        {
            get
            {
                // An expiry of today shows "(0天)", and any earlier date shows "-".
                return Expire >= DateTime.Today ? $"{Expire:yyyy-MM-dd}({((Expire - DateTime.Today).TotalDays):f0}天)" : "-";
            }
        }

        public UserAddWindowModel()
        {

            WindowTitle = "添加会员";
            Sex = "无";
            CTime = DateTime.Now;
            // Yesterday is before today, so ICType starts as the timed card and ExpireText as "-".
            Expire = DateTime.Today.AddDays(-1);
            // This needs a session with a store id. A null session or a null StoreId throws here.
            StoreId = App.Session!.StoreId!.Value;
        }
    }
}

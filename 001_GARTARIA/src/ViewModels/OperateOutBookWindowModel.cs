/*
 * Holds the lending form. SearchKey is the ISBN looked up through ISBNSearchCommand, which the
 * window supplies once it has loaded; Book starts as a placeholder until a book is found. RentDay
 * and EAmount are computed as in OperateInBookWindowModel, and the setters they rest on notify them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA.ViewModels
{
    public partial class OperateOutBookWindowModel : ObservableValidator
    {
        public OperateOutBookWindowModel()
        {
            WindowTitle = "借书";
            LTime = DateTime.Today;
            ERTime = DateTime.Today;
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
        public UserInfoModel? user;

        [ObservableProperty]
        [Required(ErrorMessage = "ISBN必填")]
        [StringLength(13, MinimumLength = 10, ErrorMessage = "ISBN长度:10-13个字符")]
        [RegularExpression("^[0-9]*$", ErrorMessage = "ISBN只能输入数字")]
        public string? searchKey;

        [ObservableProperty]
        public RelayCommand<string>? iSBNSearchCommand;

        [ObservableProperty]
        public BookInfoModel book;

        private DateTime eRTime;
        private DateTime lTime;
        private int count;
        private decimal price;
        public DateTime ERTime { get => eRTime; set { SetProperty(ref eRTime, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); } }
        public DateTime LTime { get => lTime; set { SetProperty(ref lTime, value); OnPropertyChanged(nameof(RentDay)); OnPropertyChanged(nameof(EAmount)); } }

        [Range(1, 100, ErrorMessage = "借阅数量必须在1-100之间")]
        public int Count { get => count; set { SetProperty(ref count, value); OnPropertyChanged(nameof(EAmount)); } }
        public int RentDay { get => Convert.ToInt32(Math.Ceiling((ERTime - LTime).TotalDays) + 1); }
        public decimal Price { get => price; set { SetProperty(ref price, value); OnPropertyChanged(nameof(EAmount)); } }
        public decimal EAmount { get => RentDay >= 1 && Count >= 1 ? Price * RentDay * Count : 0.00M; }

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public string? windowTitle;
    }
}

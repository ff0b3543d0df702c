/*
 * Holds the store form's fields and their validation rules; Store_AddWindow does the saving and
 * supplies WindowSizeCommand once it has loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA.ViewModels
{
    public partial class StoreAddWindowModel : ObservableValidator
    {
        /// <summary>
        /// The generated setters do not validate, as no field is marked NotifyDataErrorInfo.
        /// Required and the 50-character limit are checked only when validation runs over the whole
        /// object, such as through ValidateAllProperties.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "门店名称必填")]
        [StringLength(50, ErrorMessage = "门店名称长度不能超过50个字符")]
        public string? name;

        [ObservableProperty]
        public string? address;

        [ObservableProperty]
        public string? telPhone;

        /// <summary>
        /// Range with typeof(decimal) parses both bounds as decimals and includes them. So 0.00 and
        /// 100000.00 pass, while -0.01 and 100000.01 fail; RentPrice below follows the same rule.
        /// </summary>
        [ObservableProperty]
        [Range(typeof(decimal), "0.00", "100000.00", ErrorMessage = "计时单价必须为大于等于0.00且小于100000.00")]
        public decimal timePrice;

        [ObservableProperty]
        [Range(typeof(decimal), "0.00", "100000.00", ErrorMessage = "借阅单价必须为大于等于0.00且小于100000.00")]
        public decimal rentPrice;

        [ObservableProperty]
        public bool print;

        [ObservableProperty]
        public string? windowTitle;

        [ObservableProperty]
        public RelayCommand? windowSizeCommand;

        public StoreAddWindowModel()
        {
            WindowTitle = "添加门店";
        }
    }
}

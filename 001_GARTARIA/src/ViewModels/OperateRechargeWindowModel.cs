/*
 * Holds the recharge form: the member, the amount and a note; Operate_RechargeWindow validates it
 * and writes the recharge.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA.ViewModels
{
    public partial class OperateRechargeWindowModel : ObservableValidator
    {
        [ObservableProperty]
        public UserInfoModel? user;

        [ObservableProperty]
        [Range(typeof(decimal), "0.01", "100000.00", ErrorMessage = "充值金额必须为大于等于0.01且小于100000.00")]
        public decimal amount;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public string? windowTitle;

        public OperateRechargeWindowModel()
        {
            WindowTitle = "充值";
        }
    }
}

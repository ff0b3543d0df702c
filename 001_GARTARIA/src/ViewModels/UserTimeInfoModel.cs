using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace GARTARIA.ViewModels
{
    /// <summary>
    /// 会员时间管理界面数据模型
    /// </summary>
    public partial class UserTimeInfoModel : ObservableObject
    {
        /// <summary>
        /// 用户入场ID
        /// </summary>
        [ObservableProperty]
        public Guid id;

        /// <summary>
        /// 会员ID
        /// </summary>
        [ObservableProperty]
        public Guid accountId;

        /// <summary>
        /// 账户ID
        /// </summary>
        [ObservableProperty]
        public string account;

        /// <summary>
        /// 用户ID
        /// </summary>
        [ObservableProperty]
        public Guid userId;

        /// <summary>
        /// 会员姓名
        /// </summary>
        [ObservableProperty]
        public string userName;

        /// <summary>
        /// 用户IC
        /// </summary>
        [ObservableProperty]
        public string userIC;

        /// <summary>
        /// 备注
        /// </summary>
        [ObservableProperty]
        public string note;


        /// <summary>
        /// 入场时间
        /// </summary>
        [ObservableProperty]
        public DateTime iTime;

        /// <summary>
        /// 出场时间
        /// </summary>
        [ObservableProperty]
        public DateTime? oTime;

        /// <summary>
        /// 本次消费
        /// </summary>
        [ObservableProperty]
        public decimal amount;


        /// <summary>
        /// 本次耗电度数
        /// </summary>
        [ObservableProperty]
        public decimal eAmount;
    }
}

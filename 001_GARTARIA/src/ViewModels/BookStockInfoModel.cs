using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace GARTARIA.ViewModels
{
    public partial class BookStockInfoModel:ObservableObject
    {
        /// <summary>
        /// 入库id
        /// </summary>
        [ObservableProperty]
        public Guid id;
        /// <summary>
        /// 图书id
        /// </summary>
        [ObservableProperty]
        public Guid bookId;
        /// <summary>
        /// 操作账户id
        /// </summary>
        [ObservableProperty]
        public Guid accountId;
        /// <summary>
        /// 操作用户id
        /// </summary>
        [ObservableProperty]
        public Guid? userId;
        /// <summary>
        /// 备注
        /// </summary>
        [ObservableProperty]
        public string? note;
        /// <summary>
        /// 增加/减少数量
        /// </summary>
        [ObservableProperty]
        public int count;
        /// <summary>
        /// 创建时间
        /// </summary>
        [ObservableProperty]
        public DateTime cTime;

        /// <summary>
        /// 图书名
        /// </summary>
        [ObservableProperty]
        public string bookName;

        /// <summary>
        /// 图书isbn
        /// </summary>
        [ObservableProperty]
        public string bookISBN;

        /// <summary>
        /// 帐户
        /// </summary>
        [ObservableProperty]
        public string account;
    }
}

/*
 * Holds the values a receipt-print window shows, as bindable properties. OrderAmount is written by
 * hand so that setting it also notifies the two derived, field-less properties built from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;


namespace GARTARIA.ViewModels
{
    public partial class PrintWindowModel: ObservableObject
    {
        public PrintWindowModel()
        {
            WindowTitle = "小票打印";
        }

        [ObservableProperty]
        public string orderNumber;//房间号或订单id

        [ObservableProperty]
        public DateTime? orderTime;//订单时间

        private decimal? orderAmount;
        public decimal? OrderAmount
        {
            get => orderAmount;
            set
            {
                SetProperty(ref orderAmount, value);
                // These two notifications fire even when SetProperty saw no change; without them,
                // bound views of the derived properties would show stale values.
                OnPropertyChanged("OrderAmountDesc");
                OnPropertyChanged("OrderAmountAbs");
            }
        }//订单金额

        public decimal? OrderAmountAbs
        {
            get
            {
                if (OrderAmount != null)
                {
                    // A deduction of -12.50 is shown as 12.50.
                    return Math.Abs((decimal)OrderAmount);
                }
                return null;
            }
        }


        public string OrderAmountDesc
        {
            get
            {
                // A null amount compares false here, so null and non-negative amounts both give an
                // empty label.
                if (OrderAmount < 0)
                {
                    return "扣费";
                }
                return"" ;
            }
        }

        [ObservableProperty]
        public string orderType;//订单类型
        [ObservableProperty]
        public decimal? userBalance;
        [ObservableProperty]
        public string userNumber;//用户编号
        [ObservableProperty]
        public string storeName;//门店名称
        [ObservableProperty]
        public string storeTel;//门店电话
        [ObservableProperty]
        public string storeAddress;//门店地址

        [ObservableProperty]
        public string windowTitle;//打印标题

    }
}

/*
 * Checks a member out of the store and charges for the time spent there. It updates the given
 * UserTimes visit record, which supplies the entry time and note. Loading reads the store's hourly
 * price and starts Amount from the model's EAmount. Operate_OutStoreClick validates the input and
 * sends the member to recharge if their balance is short. Otherwise it deducts the amount and, in
 * one transaction, updates the user and visit, records a trade and an operation log, and stamps an
 * order number on the trade. A receipt can then be printed.
 */
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Windows;
using System.Windows.Controls;


namespace GARTARIA
{
    /// <summary>
    /// Operate_OutStoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Operate_OutStoreWindow : Window
    {
        /// <summary>
        /// The caller's visit record is kept and later updated in place with the exit time and
        /// amounts.
        /// </summary>
        private GARTARIA.DatabaseModels.UserTimes userTimes;
        readonly OperateOutStoreWindowModel operateOutStoreWindowModel = App.Current.Services.GetService<OperateOutStoreWindowModel>();
        public Operate_OutStoreWindow(UserInfoModel userInfoModel,GARTARIA.DatabaseModels.UserTimes userTimes)
        {
            InitializeComponent();
            this.userTimes = userTimes;
            DataContext = operateOutStoreWindowModel;
            operateOutStoreWindowModel.User = userInfoModel;
            operateOutStoreWindowModel.ITime = userTimes.ITime;
            // Exit time defaults to the moment the window is created; the operator can change it
            // before confirming.
            operateOutStoreWindowModel.OTime = DateTime.Now;
            operateOutStoreWindowModel.Note = userTimes.Note;  
        }
		/// <summary>
		/// 窗体加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            { 
               var store=await db.Queryable<Stores>().FirstAsync(d=>d.Id==App.Session.StoreId);
               operateOutStoreWindowModel.TimePrice=store.TimePrice;
                // Amount starts equal to EAmount and is read only after TimePrice is set; the
                // operator may then edit it.
                operateOutStoreWindowModel.Amount = operateOutStoreWindowModel.EAmount;
                
            }
		}

        private  async void Operate_OutStoreClick(object sender, RoutedEventArgs e)
        {
            var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            var context = new ValidationContext(operateOutStoreWindowModel);
            if (!Validator.TryValidateObject(operateOutStoreWindowModel, context, validationResults, true))
            {
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ??"输入错误");
                return;
            }
            // Only an exit before the entry time is rejected; equal times pass.
            if (operateOutStoreWindowModel.ITime > operateOutStoreWindowModel.OTime)
			{
                MessageWindowHelper.Show(this, "离场时间必须大于进场时间");
                return;
			}
            // The trade id is made before the transaction, so PrintWindow can use it afterwards.
            var userTradeId=Guid.NewGuid();
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                var user = await db.Queryable<Users>().FirstAsync(d => d.Id == operateOutStoreWindowModel.User.Id);
                if (user.Balance < operateOutStoreWindowModel.Amount)
                {
                    // When funds are short, the recharge window opens with the needed amount and
                    // checkout stops. The operator must confirm again after recharging.
                    new Operate_RechargeWindow(operateOutStoreWindowModel.User, operateOutStoreWindowModel.Amount) { Owner = this }.ShowDialog();
                    return;
                }
                // The balance is deducted in memory and saved with the other changes inside the
                // transaction below.
                user.Balance = user.Balance - operateOutStoreWindowModel.Amount;
                userTimes.EAmount = operateOutStoreWindowModel.EAmount;
                userTimes.OTime = operateOutStoreWindowModel.OTime;
                userTimes.Amount = operateOutStoreWindowModel.Amount;
                userTimes.Note = operateOutStoreWindowModel.Note;
                try
                {
                    db.BeginTran();
                    await db.Updateable(user).ExecuteCommandAsync();
                    await db.Updateable(userTimes).ExecuteCommandAsync();
                    var userTrade = new UserTrades
                    {
                        AccountId = App.Session.AccountId,
                        StoreId = App.Session.StoreId.Value,
                        Id = userTradeId,
                        UserId = user.Id,
                        Note = operateOutStoreWindowModel.Note,
                        Amount = -operateOutStoreWindowModel.Amount,
                        Balance = user.Balance,
                        CTime = DateTime.Now,
                        Type = "进场",
                    };
                    await db.Insertable(userTrade).ExecuteCommandAsync();
                    await db.Insertable(new UserOperates
                    {
                        Id = Guid.NewGuid(),
                        UserId = user.Id,
                        StoreId = App.Session.StoreId.Value,
                        AccountId = App.Session.AccountId,
                        Count = operateOutStoreWindowModel.TimeHour,
                        Desc = $"会员离场（{operateOutStoreWindowModel.OTime:yyyy-MM-dd HH:mm}）",
                        Operate = "离场",
                        OTime = DateTime.Now,
                        Amount = operateOutStoreWindowModel.Amount
                    }).ExecuteCommandAsync();
                    // The trade is read back after the insert so its Index from the stored row can
                    // be used in the order number.
                    userTrade= await db.Queryable<UserTrades>().Where(d=>d.Id==userTrade.Id).FirstAsync();
                    // The order number is "1", then UserIndex padded to 4 digits, StoreIndex to 3,
                    // today's date as yyMMdd, and Index to 6. For example, UserIndex 7, StoreIndex
                    // 12 and Index 345 give 1, 0007, 012, the date, then 000345.
                    userTrade.OrderNumber = $"1{App.UserIndex:d4}{App.Session.StoreIndex:d3}{DateTime.Today:yyMMdd}{userTrade.Index:d6}";
                    await db.Updateable(userTrade).ExecuteCommandAsync();
                    db.CommitTran();
                }
                catch (Exception ex) { 
                    // A failure rolls back the balance, visit, trade and log changes together.
                    db.RollbackTran();
                    NLog.LogManager.GetCurrentClassLogger().Error(ex);
                    MessageWindowHelper.Show(this, "操作失败，请稍后再试！");
                    return;
                }
            }
			MessageWindowHelper.Show(this, "离场成功！");
            if (App.Session.StorePrint)
            {
                // A receipt for the new trade is printed only when the session's store has
                // printing enabled.
                new PrintWindow(userTradeId) { Owner = this }.ShowDialog();
            }
            DialogResult=true;
			Close();
        }
    }
}

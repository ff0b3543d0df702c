/*
 * Recharges a member's balance. The window binds to an OperateRechargeWindowModel taken from the
 * service container, preset with the member and an optional amount, and the quick-amount buttons
 * overwrite Amount. The recharge handler validates the model and reads the member row. In one
 * transaction it then updates the balance and inserts a UserTrades row and a UserOperates row. It
 * reads the trade back to get its database-assigned Index, builds OrderNumber from that Index and
 * saves the trade again. On success it opens PrintWindow with the trade Id if the store prints,
 * then closes with DialogResult true.
 */
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// 操作员充值窗口
    /// </summary>
    public partial class Operate_RechargeWindow : Window
    {
        private readonly OperateRechargeWindowModel operateRechargeWindowModel = App.Current.Services.GetService<OperateRechargeWindowModel>();

        public Operate_RechargeWindow(UserInfoModel userInfoModel, decimal amount = 0.00m)
        {
            InitializeComponent();

            DataContext = operateRechargeWindowModel;

            operateRechargeWindowModel.User = userInfoModel;
            operateRechargeWindowModel.Amount = amount;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private async void Operate_RechargeClick(object sender, RoutedEventArgs e)
        {
            ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true checks every validation attribute, not only Required, and only the
            // first error is shown.
            if (Validator.TryValidateObject(operateRechargeWindowModel, new ValidationContext(operateRechargeWindowModel), validationResults, true) == false)
            {
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
                return;
            }

            // The Id is generated before the transaction so that it is still in scope for
            // PrintWindow after the commit.
            var userTradeId = Guid.NewGuid();

            using var db = SqlSugarClientHelper.NewSqlSugarClient();

            var member = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.Id == operateRechargeWindowModel.User.Id);

            // The old balance is kept for the operation description. For example, a balance of
            // 50.00 recharged by 100.00 is logged as ￥50.00→￥150.00.
            var balance = member.Balance;
            member.Balance += operateRechargeWindowModel.Amount;

            try
            {
                // The balance update and both inserts commit together, and any exception rolls all
                // of them back, so a trade never exists without the new balance.
                db.BeginTran();

                await db.Updateable(member).ExecuteCommandAsync();

                // OrderNumber starts empty because it depends on Index, which the database assigns
                // only when the row is inserted.
                var userTrade = new UserTrades() { AccountId = App.Session.AccountId, Amount = operateRechargeWindowModel.Amount, Balance = member.Balance, CTime = DateTime.Now, Id = userTradeId, Note = operateRechargeWindowModel.Note, StoreId = App.Session.StoreId.Value, Type = "充值", UserId = member.Id, OrderNumber = "" };
                await db.Insertable(userTrade).ExecuteCommandAsync();

                await db.Insertable(new UserOperates() { Id = Guid.NewGuid(), UserId = member.Id, StoreId = App.Session.StoreId.Value, AccountId = App.Session.AccountId, Amount = operateRechargeWindowModel.Amount, Count = 1, Desc = $"会员余额（￥{balance:f2}→￥{member.Balance:f2}）", Operate = "充值", OTime = DateTime.Now }).ExecuteCommandAsync();

                // The trade is read again inside the transaction to pick up the identity Index
                // that the insert generated.
                userTrade = await db.Queryable<UserTrades>().Where(d => d.Id == userTrade.Id).FirstAsync();

                // Layout: the digit 1, UserIndex padded to 4 digits, StoreIndex to 3, today as
                // yyMMdd, and Index to 6. For example, indices 7, 12 and 345 give 1 0007 012
                // yyMMdd 000345 without the spaces.
                userTrade.OrderNumber = $"1{App.UserIndex:d4}{App.Session.StoreIndex:d3}{DateTime.Today:yyMMdd}{userTrade.Index:d6}";

                await db.Updateable(userTrade).ExecuteCommandAsync();

                db.CommitTran();
            }
            catch (Exception ex)
            {
                db.RollbackTran();

                LogManager.GetCurrentClassLogger().Error(ex);

                MessageWindowHelper.Show(this, "操作失败，请稍后再试！");

                return;
            }

            // This message is reached only after the commit, because the failure path has already
            // returned.
            MessageWindowHelper.Show(this, "充值成功！");

            if (App.Session.StorePrint)
            {
                PrintWindow printWindow = new PrintWindow(userTradeId)
                {
                    Owner = this
                };
                printWindow.ShowDialog();
            }

            // Tells the window's opener that the recharge succeeded.
            DialogResult = true;
            Close();
        }

        private void Input_100Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 100.00m;

        private void Input_500Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 500.00m;

        private void Input_1000Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 1000.00m;

        private void Input_200Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 200.00m;

        private void Input_2000Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 2000.00m;

        private void Input_5000Click(object sender, RoutedEventArgs e) => operateRechargeWindowModel.Amount = 5000.00m;
    }
}

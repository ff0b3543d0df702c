/*
 * Shows a receipt for one user trade and prints it. The constructor binds the window to a view
 * model from the service container and stores the trade id. Window_Loaded queries the trade, its
 * user and the session's store, then copies the values into the view model so the bound layout
 * fills in. OK_Click sends the printContent element to the default printer and closes the window.
 */
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// PrintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintWindow : Window
    {
        private Guid userTradeId;
        private readonly PrintWindowModel printWindowModel
            = App.Current.Services.GetService<PrintWindowModel>()!;
        public PrintWindow(Guid userTradeId)
        {
            InitializeComponent();
            this.DataContext = printWindowModel;
            this.userTradeId = userTradeId;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog dialog = new PrintDialog();

            // Setting the default local queue and calling PrintVisual without ShowDialog means the
            // user never picks a printer or print settings.
            dialog.PrintQueue = System.Printing.LocalPrintServer.
                GetDefaultPrintQueue();

            // Prints the element as currently rendered, so whatever the bindings show at click
            // time goes on paper; the element's Name becomes the print job description.
            dialog.PrintVisual(printContent,
                    printContent.Name);

            this.Close();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using SqlSugar.SqlSugarClient sqlSugarClient = SqlSugarClientHelper.NewSqlSugarClient();
            // Because of the left join, the trade row is still returned when no user matches, and
            // UserNumber then comes back null.
            var userTrades = 
                await sqlSugarClient.Queryable<UserTrades>()
                .LeftJoin<Users>((t, u) =>t.UserId==u.Id)
                .Where((t, u) => t.Id == userTradeId)
                .Select((t, u) => new
                {
                    t.OrderNumber,
                    UserNumber = u.IC,
                    OrderTime = t.CTime,
                    OrderAmount = t.Amount,
                    UserBalance = t.Balance,
                    OrderType = t.Type
                }).FirstAsync();

            this.printWindowModel.OrderNumber = userTrades.OrderNumber;
            this.printWindowModel.UserNumber = userTrades.UserNumber;
            this.printWindowModel.OrderTime = userTrades.OrderTime;
            this.printWindowModel.OrderAmount = userTrades.OrderAmount;
            this.printWindowModel.OrderType = userTrades.OrderType;
            this.printWindowModel.UserBalance = userTrades.UserBalance;

            // This query runs on the same client as the first; the client is disposed only when
            // the method ends, after both queries.
            DatabaseModels.Stores stores=
                await sqlSugarClient.Queryable<DatabaseModels.Stores>()
                .Where(d => d.Id == App.Session!.StoreId)
                .FirstAsync();

            this.printWindowModel.StoreAddress = stores.Address;
            this.printWindowModel.StoreName = stores.Name;
            this.printWindowModel.StoreTel = stores.TelPhone;
        }
    }
}

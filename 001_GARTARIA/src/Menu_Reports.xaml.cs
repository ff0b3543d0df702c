/*
 * Reports menu page, opened from the main window's reports menu for accounts whose role is not 0.
 * Each handler opens one report window (register, recharge, in-store, out-book, pay or summary)
 * modally, with the application's main window as owner, and returns only when that window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARTARIA
{
    public partial class Menu_ReportsPage : Page
    {
        public Menu_ReportsPage()
        {
            InitializeComponent();
        }

        private void Reports_Register_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_RegisterWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// The owner is the main window rather than this page, because a Page is not a Window; this
        /// keeps the dialog modal to the shell and in front of it.
        /// </summary>
        private void Reports_Recharge_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_RechargeWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Reports_InStore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_InStoreWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Reports_OutBook_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_OutBookWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void Reports_Pay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_PayWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// The main window's summary shortcut opens the same window type in the same way, so both
        /// entry points show an identical report.
        /// </summary>
        private void Reports_Summary_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Reports_SummaryWindow()
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }
    }
}

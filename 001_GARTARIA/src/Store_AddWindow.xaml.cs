/*
 * Adds a new store or edits an existing one, using a StoreAddWindowModel taken from the app's
 * service container as the form's binding source. The parameterless constructor opens an empty
 * form. The constructor that takes a StoreInfoModel copies that store's values in and records its
 * Id, and that Id later routes saving to an update instead of an insert. Saving validates the
 * model's data annotations, rejects a duplicate store name, refuses a sixth store when App.Version
 * is below 2, then writes through a fresh SqlSugar client and closes the window. The Loaded
 * handler supplies the model's maximize/restore command.
 */
using GARTARIA.DatabaseModels;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GARTARIA
{
    // Store_AddWindow.xaml 的交互逻辑
    public partial class Store_AddWindow : Window
    {
        /// <summary>
        /// Null means add mode. Only the editing constructor sets it, and StoreAdd_Click branches
        /// on it.
        /// </summary>
        private Guid? editStoreId;

        /// <summary>
        /// The initializer runs before either constructor body, so both constructors bind to and
        /// fill this same instance.
        /// </summary>
        private readonly ViewModels.StoreAddWindowModel storeAddWindowModel = App.Current.Services.GetService<ViewModels.StoreAddWindowModel>();

        public Store_AddWindow()
        {
            InitializeComponent();
            this.DataContext = storeAddWindowModel;
        }

        public Store_AddWindow(ViewModels.StoreInfoModel? storeInfoModel)
        {
            InitializeComponent();
            this.DataContext = storeAddWindowModel;
            this.editStoreId = storeInfoModel?.Id;
            this.storeAddWindowModel.WindowTitle = "编辑门店";
            this.storeAddWindowModel.Address = storeInfoModel?.Address;
            this.storeAddWindowModel.Name = storeInfoModel?.Name;
            // Missing prices fall back to 0 so the decimal fields always hold a number.
            this.storeAddWindowModel.TimePrice = storeInfoModel?.TimePrice ?? 0M;
            this.storeAddWindowModel.RentPrice = storeInfoModel?.RentPrice ?? 0M;
            this.storeAddWindowModel.TelPhone = storeInfoModel?.TelPhone;
            this.storeAddWindowModel.Print = storeInfoModel.Print;
        }

        private async void StoreAdd_Click(object sender, RoutedEventArgs e)
        {
            ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true checks every validation attribute, not only Required. Only the first
            // failure's message is shown, with a generic message when it has none.
            bool validationResult = Validator.TryValidateObject(storeAddWindowModel, new ValidationContext(storeAddWindowModel), validationResults, true);
            if (!validationResult)
            {
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
                return;
            }

            if (this.editStoreId != null)
            {
                using var db = SqlSugarClientHelper.NewSqlSugarClient();
                // The lookup leaves out the store being edited, so keeping its own name is
                // allowed. Any other store with the same name stops the save.
                var sameNameStore = await db.Queryable<Stores>().FirstAsync(d => d.Name == storeAddWindowModel.Name && d.Id != editStoreId);
                {
                    if (sameNameStore != null)
                    {
                        MessageWindowHelper.Show(this, "名称已存在");
                        return;
                    }
                }

                // The entity is built entirely from the form, so every listed column is
                // overwritten. Null text fields are stored as empty strings.
                await db.Updateable(new Stores()
                {
                    Id = editStoreId.Value,
                    Address = storeAddWindowModel.Address ?? string.Empty,
                    Name = storeAddWindowModel.Name ?? string.Empty,
                    RentPrice = storeAddWindowModel.RentPrice,
                    TimePrice = storeAddWindowModel.TimePrice,
                    TelPhone = storeAddWindowModel.TelPhone ?? string.Empty,
                    Print = storeAddWindowModel.Print
                }).ExecuteCommandAsync();

                MessageWindowHelper.Show(this, "编辑成功");
                DialogResult = true;
            }
            else
            {
                using var db = SqlSugarClientHelper.NewSqlSugarClient();
                // In add mode, any existing store with this name blocks the insert.
                var sameNameStore = await db.Queryable<Stores>().FirstAsync(d => d.Name == storeAddWindowModel.Name);
                {
                    if (sameNameStore != null)
                    {
                        MessageWindowHelper.Show(this, "名称已存在");
                        return;
                    }
                }
                // The cap is checked after the name check and counts every store row. With 4
                // stores the count is 4, so the insert goes ahead and makes 5. On the next attempt
                // the count is 5, which is at least 5, so the insert is refused.
                if (App.Version < 2)
                {
                    if ((await db.Queryable<Stores>().CountAsync()) >= 5)
                    {
                        MessageWindowHelper.Show(this, "超出限制，专业版最多仅支持5个门店。");
                        return;
                    }
                }
                // The key is generated here on the client as a new Guid.
                await db.Insertable(new Stores()
                {
                    Id = Guid.NewGuid(),
                    Address = storeAddWindowModel.Address ?? string.Empty,
                    Name = storeAddWindowModel.Name ?? string.Empty,
                    RentPrice = storeAddWindowModel.RentPrice,
                    TimePrice = storeAddWindowModel.TimePrice,
                    TelPhone = storeAddWindowModel.TelPhone ?? string.Empty,
                    Print = storeAddWindowModel.Print
                }).ExecuteCommandAsync();

                MessageWindowHelper.Show(this, "添加成功");
                DialogResult = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The command is set only once the window has loaded. A Maximized window returns to
            // Normal, and any other state, including Minimized, goes to Maximized.
            storeAddWindowModel.WindowSizeCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(() =>
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            });
        }
    }
}

/*
 * Checks the edited price against its Range attribute, then loads the package with id EditComboId
 * and writes back only the new price. It then reports success and closes the owner dialog as
 * accepted. Name, Month and WindowTitle are bound for display, but this code never saves them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SqlSugar;

namespace GARTARIA.ViewModels
{
    public partial class ComboEditWindowModel:ObservableValidator
    {
        /// <summary>
        /// 套餐名
        /// </summary>
        [ObservableProperty]
        public string name;
        /// <summary>
        /// 套餐月数
        /// </summary>
        [ObservableProperty]
        public int month;
        /// <summary>
        /// 售单价
        /// </summary>
        [ObservableProperty]
        [Range(typeof(decimal), "0.00", "100000.00", ErrorMessage = "售价必须为大于等于0.00且小于100000.00")]
        public decimal price;
        /// <summary>
        /// 编辑套餐id
        /// </summary>
        [ObservableProperty]
        public Guid? editComboId;
        /// <summary>
        /// 窗口标题
        /// </summary>
        [ObservableProperty]
        public string windowTitle;
        public ComboEditWindowModel()
        {
            WindowTitle = "编辑套餐";
        }

        [RelayCommand]
        public async Task OK(Window owner)
        {
            ICollection<ValidationResult> results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true validates every property's attributes, so the Range rule on Price runs.
            // For example, a price of -1 or 100000.01 fails here.
            bool isValid = Validator.TryValidateObject(this, new ValidationContext(this), results, true);
            if (!isValid)
            {
                // Only the first error is shown, and the dialog stays open so the user can correct
                // the value.
                MessageWindowHelper.Show(owner, results?.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
                return;
            }
            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                var combo = await db.Queryable<Combos>()
                    .FirstAsync(d => d.Id == EditComboId);
                // If EditComboId is null or matches no row, no update runs, but the message and
                // DialogResult below still follow.
                if (combo != null)
                {
                    combo.Price = Price;
                    await db.Updateable<Combos>(combo).ExecuteCommandAsync();
                }
            }
            MessageWindowHelper.Show(owner, "编辑成功", false);
            // Setting DialogResult closes a window opened with ShowDialog, and that call returns
            // true.
            owner.DialogResult = true;
        }
    }
}

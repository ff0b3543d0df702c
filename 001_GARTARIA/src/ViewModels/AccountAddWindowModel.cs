/*
 * Backs the window that adds a staff account or edits one. On load it fills the store picker. OK
 * validates the fields, refuses an account name that another account holds, and inserts or updates
 * the row with the password hashed by MD5CryptoHelper; an empty password when editing keeps the
 * stored hash (EditAccountPassword).
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using SqlSugar;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class AccountAddWindowModel : ObservableValidator
    {
        /// <summary>
        /// OK checks this name against every other account. The query excludes EditAccountId, so an
        /// edited account may keep its own name.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "账号必填")]
        [StringLength(20, MinimumLength = 5, ErrorMessage = "账号长度:5-20个字符")]
        public string? account;

        /// <summary>
        /// Has no Required attribute: OK turns an empty string into null, StringLength lets null
        /// pass, and a password is then demanded only when adding.
        /// </summary>
        [ObservableProperty]
        [StringLength(20, MinimumLength = 6, ErrorMessage = "密码长度:6-20个字符")]
        public string? password;

        /// <summary>
        /// 0 职员，1 管理员
        /// </summary>
        [ObservableProperty]
        public int role;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public Guid storeId;

        [ObservableProperty]
        public ObservableCollection<Stores>? storeCollection;

        /// <summary>
        /// Null means add. A value means edit that account, and the value is reused as the row Id.
        /// </summary>
        [ObservableProperty]
        public Guid? editAccountId;

        /// <summary>
        /// The edited account's stored Password value, written back as it is when the password box
        /// is left empty.
        /// </summary>
        [ObservableProperty]
        public string? editAccountPassword;

        [ObservableProperty]
        public string? passwordWatermark;

        [ObservableProperty]
        public bool accountIsReadOnly;

        [ObservableProperty]
        public string? windowTitle;

        public AccountAddWindowModel()
        {
            WindowTitle = "添加账户";
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Stores sorted by name fill StoreCollection for the store picker.
            var stores = await db.Queryable<Stores>().OrderBy(d => d.Name, OrderByType.Asc).ToListAsync();
            StoreCollection = new ObservableCollection<Stores>(stores);
        }

        [RelayCommand]
        public async Task OK(Window owner)
        {
            // An empty password counts as not entered, and null passes StringLength, so an edit
            // may leave the password unchanged.
            if (string.IsNullOrEmpty(Password))
            {
                Password = null;
            }
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(this, new ValidationContext(this), results, true))
            {
                MessageWindowHelper.Show(owner, results.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
                return;
            }
            // Only a new account has to supply a password.
            if (EditAccountId == null && Password == null)
            {
                MessageWindowHelper.Show(owner, "密码必填", false);
                return;
            }

            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Excluding the edited account's own Id lets it keep its name, while any other account
            // that holds the name blocks the save.
            if (await db.Queryable<Accounts>().FirstAsync(d => d.Account == Account && d.Id != EditAccountId) != null)
            {
                MessageWindowHelper.Show(owner, "账号已存在", false);
                return;
            }
            // The password is hashed only when a new one was entered; otherwise the previous value
            // is reused so that an edit does not clear it.
            var accounts = new Accounts
            {
                Id = EditAccountId ?? Guid.NewGuid(),
                Account = Account!,
                Password = Password == null ? EditAccountPassword! : MD5CryptoHelper.MD5ComputeHash(Password),
                Role = Role,
                StoreId = StoreId,
                Note = Note
            };
            if (EditAccountId == null)
            {
                await db.Insertable(accounts).ExecuteCommandAsync();
                MessageWindowHelper.Show(owner, "添加成功", false);
            }
            else
            {
                // Updateable writes every column of the rebuilt row, which is why Password must be
                // filled even when it does not change.
                await db.Updateable(accounts).ExecuteCommandAsync();
                MessageWindowHelper.Show(owner, "编辑成功", false);
            }
            // Setting DialogResult closes the dialog and reports success to the code that opened
            // it.
            owner.DialogResult = true;
        }
    }
}

/*
 * Drives the login window: the Login command checks the validation attributes on the bound account
 * and password, registers or refreshes this machine in the users database through ProcessUser,
 * then looks the account up in the store database. ProcessUser identifies the device and reads the
 * server clock. It then either inserts a new user and device pair or updates the existing device
 * row, copying the user's settings into static App fields. Login matches the account name and MD5
 * password hash, stores the result in App.Session and closes the owner window with a true dialog
 * result. LoadingVisibility shows a loading indicator during this work.
 */
using syralix;
using GARTARIA.DatabaseModels;
using NLog;
using SqlSugar;
using System.Windows;
using System.Windows.Media.Effects;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace GARTARIA.ViewModels
{
    public partial class LoginWindowModel : ObservableValidator
    {
        /// <summary>
        /// The attributes are only checked when Login calls Validator.TryValidateObject, so a
        /// 4-character account such as "abcd" fails there with the length message.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "账号必填")]
        [StringLength(20, MinimumLength = 5, ErrorMessage = "账号长度:5-20个字符")]
        public string? account = null;

        /// <summary>
        /// Same rule for the password, with a minimum of 6. Login hashes it only after validation
        /// passes, so a null password never reaches the hash.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "密码必填")]
        [StringLength(20, MinimumLength = 6, ErrorMessage = "密码长度:6-20个字符")]
        public string? password = null;

        [ObservableProperty]
        public Visibility loadingVisibility;

        [ObservableProperty]
        public string? windowTitle;

        public LoginWindowModel()
        {
            WindowTitle = "登陆";
            // Sets the backing field directly, so no change notification is raised and the
            // indicator starts hidden.
            loadingVisibility = Visibility.Collapsed;
        }

        [RelayCommand]
        public void WindowLoaded()
        {
            // When App.Version is 4, the fields are prefilled with fixed credentials as the window
            // loads.
            if (App.Version == 4)
            {
                Account = "admin";
                Password = "123456";
            }
        }

        private async Task ProcessUser()
        {
            // The device identifier is computed on a thread-pool thread and stored in
            // App.DeviceId, which the device lookup below filters on.
            var deviceId = await Task.Run(() =>
            {
                var hgt = SystemId.Get();
                return hgt.ToString();
            });
            App.DeviceId = deviceId;

            using (var client = SqlSugarClientHelper.NewUsersSqlSugarClient())
            {
                // Expiry comes from the database server clock rather than the local one, cut to
                // midnight with one calendar month added. It is only the default for a new user;
                // an existing user's stored expiry replaces it.
                var time = client.Ado.SqlQuery<DateTime>("select getdate();").First();
                var date = time.Date;
                App.Expire = date.AddMonths(1);

                var version = App.ResourceAssembly?.GetName()?.Version?.ToString() ?? "1.0.0.0";

                // Newest update row by CTime. It can be null, in which case LastVersion falls back
                // to this assembly's version.
                var last = await client.Queryable<ProcessUpdates>().OrderBy(d => d.CTime, OrderByType.Desc).FirstAsync();

                var currentUser = await client.Queryable<ProcessDevices>().LeftJoin<ProcessUsers>((d, u) => d.ProcessUserId == u.Id)
                    .Select((d, u) => new { AuthCode = u.Id, u.ConnectionString, u.Expire, u.Contact, u.Version, d.DeviceId, u.Index, d.SoftwareVersion, d.SoftwareSource })
                    .FirstAsync(d => d.DeviceId == App.DeviceId);

                if (currentUser is null)
                {
                    var user = new ProcessUsers
                    {
                        Id = Guid.NewGuid(),
                        ConnectionString = App.ConnectionString,
                        Expire = App.Expire,
                        Contact = App.Contact,
                        Version = App.Version
                    };
                    var userDevice = new ProcessDevices
                    {
                        Id = Guid.NewGuid(),
                        DeviceId = App.DeviceId,
                        ProcessUserId = user.Id,
                        SoftwareSource = 0,
                        SoftwareVersion = version
                    };

                    // Both inserts share one transaction so the user row and its device row are
                    // committed together.
                    client.BeginTran();
                    await client.Insertable(user).ExecuteCommandAsync();
                    await client.Insertable(userDevice).ExecuteCommandAsync();
                    client.CommitTran();

                    App.AuthCode = user.Id.ToString();

                    // Index is not set on the new object, so it is read back from the stored row
                    // after the commit.
                    App.UserIndex = await client.Queryable<ProcessUsers>().Where(d => d.Id == user.Id).Select(d => d.Index).FirstAsync();

                    App.LastVersion = last?.SoftwareVersion ?? version;
                }
                else
                {
                    // The device row is rewritten only when its recorded version differs from the
                    // running assembly's version or its source is not 0.
                    if (currentUser.SoftwareVersion != version || currentUser.SoftwareSource != 0)
                    {
                        var device = await client.Queryable<ProcessDevices>().FirstAsync(d => d.DeviceId == currentUser.DeviceId);
                        device.SoftwareVersion = version;
                        device.SoftwareSource = 0;
                        await client.Updateable(device).ExecuteCommandAsync();
                    }
                    App.AuthCode = currentUser.AuthCode.ToString();
                    App.Version = currentUser.Version;
                    App.ConnectionString = currentUser.ConnectionString;
                    App.Expire = currentUser.Expire;
                    App.Contact = currentUser.Contact;
                    App.UserIndex = currentUser.Index;
                    App.LastVersion = last?.SoftwareVersion ?? version;
                }
            }
        }

        [RelayCommand]
        public async Task Login(Window owner)
        {
            try
            {
                //加载条开始
                LoadingVisibility = Visibility.Visible;

                var checkUserResults = new List<ValidationResult>();
                // validateAllProperties is true, so the StringLength rules run as well as
                // Required. Only the first error message is shown.
                if (!Validator.TryValidateObject(this, new ValidationContext(this), checkUserResults, true))
                {
                    this.LoadingVisibility = Visibility.Collapsed;
                    MessageWindowHelper.Show(owner, checkUserResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
                    return;
                }

                var passwordHash = MD5CryptoHelper.MD5ComputeHash(this.Password);

                // ProcessUser finishes before the account query, and its database errors land in
                // the catch below.
                await ProcessUser();

                using var client = SqlSugarClientHelper.NewSqlSugarClient();

                // The left join keeps accounts without a matching store. The match is on account
                // name and the MD5 hash, so stored passwords must be hashed the same way.
                var user = await client.Queryable<Accounts>().LeftJoin<Stores>((a, s) => a.StoreId == s.Id).Select((a, s) => new
                {
                    a.Account,
                    a.Password,
                    a.Role,
                    a.StoreId,
                    a.Id,
                    StoreName = s.Name,
                    s.Index,
                    s.Print
                })
                    .FirstAsync(a => a.Account == this.Account && a.Password == passwordHash);

                if (user == null)
                {
                    this.LoadingVisibility = Visibility.Collapsed;
                    MessageWindowHelper.Show(owner, "账号或密码错误");
                }
                else
                {
                    App.Session = new SessionModel
                    {
                        Account = user.Account,
                        AccountId = user.Id,
                        AccountRole = user.Role,
                        StoreId = user.StoreId,
                        StoreName = user.StoreName,
                        StoreIndex = user.Index,
                        StorePrint = user.Print
                    };

                    this.LoadingVisibility = Visibility.Collapsed;
                    // Setting DialogResult closes a window shown with ShowDialog and reports
                    // success to the caller.
                    owner.DialogResult = true;
                }
            }
            catch (SqlSugarException ex)
            {
                // Only SqlSugarException is handled here. The user sees a network message and the
                // details go to the NLog log.
                this.LoadingVisibility = Visibility.Collapsed;
                LogManager.GetCurrentClassLogger().Error(ex);
                MessageWindowHelper.Show(owner, "服务器连接失败，请检查网络连接是否正确！");
            }
        }
    }
}

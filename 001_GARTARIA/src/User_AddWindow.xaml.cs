/*
 * Adds or edits a member through a UserAddWindowModel bound as DataContext. The editing
 * constructor copies an existing member into the model and records its Id, which later routes
 * saving to an update instead of an insert. Saving validates annotations, rejects a phone or card
 * number already used by another member, writes the row, and sets DialogResult to true so the
 * caller can tell the save succeeded. The photo buttons each pick a fresh GUID file name. The
 * camera and file paths go through Tencent COS, the scan path relies on ScanToPhoneWindow, and
 * each path sets Pic to a URL built from that name. The Show button opens the current picture.
 */
using COSXML;
using COSXML.Model.Object;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using NLog;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    // User_AddWindow.xaml 的交互逻辑
    public partial class User_AddWindow : Window
    {
        /// <summary>
        /// Null means add mode. Only the editing constructor sets it.
        /// </summary>
        private Guid? editUserId;

        /// <summary>
        /// The editing constructor assigns this field again before binding, so that constructor
        /// binds the instance from its own second lookup.
        /// </summary>
        public readonly UserAddWindowModel userAddWindowModel = App.Current.Services.GetService<UserAddWindowModel>();

        public User_AddWindow()
        {
            InitializeComponent();
            this.DataContext = userAddWindowModel;
        }

        public User_AddWindow(UserInfoModel? userInfoModel)
        {
            userAddWindowModel = App.Current.Services.GetService<UserAddWindowModel>();
            InitializeComponent();
            this.DataContext = userAddWindowModel;
            this.editUserId = userInfoModel?.Id;
            this.userAddWindowModel.WindowTitle = "编辑会员";
            this.userAddWindowModel.IC = userInfoModel?.IC;
            this.userAddWindowModel.Name = userInfoModel?.Name;
            this.userAddWindowModel.Sex = userInfoModel?.Sex;
            this.userAddWindowModel.Pic = userInfoModel?.Pic;
            this.userAddWindowModel.Note = userInfoModel?.Note;
            this.userAddWindowModel.Phone = userInfoModel?.Phone;
            // Defaults for absent values: the creation time is now, Expire is yesterday (a date
            // already past) and Balance is 0.
            this.userAddWindowModel.CTime = userInfoModel?.CTime ?? DateTime.Now;
            this.userAddWindowModel.Expire = userInfoModel?.Expire ?? DateTime.Today.AddDays(-1);
            this.userAddWindowModel.Balance = userInfoModel?.Balance ?? 0M;
            // Without a StoreId from the member, the current session's store is used. Reading
            // .Value when the session StoreId is null throws InvalidOperationException.
            this.userAddWindowModel.StoreId = userInfoModel?.StoreId ?? App.Session.StoreId.Value;
        }

        private async void UserAdd_Click(object sender, RoutedEventArgs e)
        {
            ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Same validation as the store form: every attribute is checked, but only the first
            // message is shown.
            bool validationResult = Validator.TryValidateObject(userAddWindowModel, new ValidationContext(userAddWindowModel), validationResults, true);
            if (!validationResult)
            {
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
                return;
            }

            if (this.editUserId != null)
            {
                using var db = SqlSugarClientHelper.NewSqlSugarClient();
                // The phone is checked before the card number, and both lookups leave out the
                // member being edited. When both clash, only the phone message appears.
                var samePhoneUser = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.Phone == userAddWindowModel.Phone && d.Id != editUserId);
                {
                    if (samePhoneUser != null)
                    {
                        MessageWindowHelper.Show(this, "手机已存在");
                        return;
                    }
                }
                {
                    var sameICUser = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.IC == userAddWindowModel.IC && d.Id != editUserId);
                    if (sameICUser != null)
                    {
                        MessageWindowHelper.Show(this, "IC卡号已存在");
                        return;
                    }
                }

                // This is a full-row update from the form. CTime keeps the value loaded from the
                // member rather than being restamped.
                await db.Updateable(new DatabaseModels.Users()
                {
                    Id = editUserId.Value,
                    IC = userAddWindowModel.IC,
                    Balance = userAddWindowModel.Balance,
                    CTime = userAddWindowModel.CTime,
                    Name = userAddWindowModel.Name,
                    Phone = userAddWindowModel.Phone,
                    Note = userAddWindowModel.Note,
                    Pic = userAddWindowModel.Pic,
                    Sex = userAddWindowModel.Sex,
                    Expire = userAddWindowModel.Expire,
                    StoreId = userAddWindowModel.StoreId
                }).ExecuteCommandAsync();

                MessageWindowHelper.Show(this, "编辑成功");
                // Setting DialogResult requires that the window was opened with ShowDialog. The
                // caller then receives true.
                this.DialogResult = true;
                Close();
            }
            else
            {
                using var db = SqlSugarClientHelper.NewSqlSugarClient();
                var samePhoneUser = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.Phone == userAddWindowModel.Phone);
                {
                    if (samePhoneUser != null)
                    {
                        MessageWindowHelper.Show(this, "手机已存在");
                        return;
                    }
                }
                {
                    var sameICUser = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.IC == userAddWindowModel.IC);
                    if (sameICUser != null)
                    {
                        MessageWindowHelper.Show(this, "IC卡号已存在");
                        return;
                    }
                }
                // The insert ignores the form's CTime and stamps the current time. When no picture
                // was chosen it stores a default image path, whereas the edit path writes Pic as
                // it stands.
                await db.Insertable(new DatabaseModels.Users()
                {
                    Id = Guid.NewGuid(),
                    IC = userAddWindowModel.IC,
                    Balance = userAddWindowModel.Balance,
                    CTime = DateTime.Now,
                    Name = userAddWindowModel.Name,
                    Phone = userAddWindowModel.Phone,
                    Note = userAddWindowModel.Note,
                    Pic = userAddWindowModel.Pic ?? "pack://siteoforigin:,,,/student.png",
                    Sex = userAddWindowModel.Sex,
                    Expire = userAddWindowModel.Expire,
                    StoreId = userAddWindowModel.StoreId
                }).ExecuteCommandAsync();

                MessageWindowHelper.Show(this, "添加成功");
                this.DialogResult = true;
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keyboard focus starts on the ic control.
            this.ic.Focus();
            // The three sex options are rebuilt on every load, replacing whatever collection the
            // model held.
            this.userAddWindowModel.SexCollection = new System.Collections.ObjectModel.ObservableCollection<SexModel>()
            {
                new SexModel(){Name="无"},
                new SexModel(){Name="男"},
                new SexModel(){Name="女"}
            };
        }

        private async void Photo_Click(object sender, RoutedEventArgs e)
        {
            // The GUID is chosen before the camera window opens, so the same name serves as the
            // file name passed to PhotographWindow, the COS key and the final URL.
            Guid photoId = Guid.NewGuid();
            var photographWindow = new PhotographWindow(photoId.ToString() + ".jpg")
            {
                Owner = this
            };
            if (photographWindow.ShowDialog() == true)
            {
                try
                {
                    string bucket = "YOUR_BUCKET-APPID"; //存储桶名称，由bucketname-appid组成，可以在COS控制台查看（https://console.cloud.tencent.com/cos5/bucket）
                    string key = photoId.ToString() + ".jpg"; //存储在COS的对象键（Key）。 在 COS 控制台中，对象键（Key）是对象（Object）在存储桶中的完整路径，路径包括目录和文件名。例如事例中对象的键，存储在 exampledir1 下，因此键为 exampledir1/exampleobject.txt，如果存储在根目录下，即文件名： exampleobject.txt。详情请参考 https://www.qcloud.com/document/product/436/13324
                    var meta = new HeadObjectRequest(bucket, key);
                    // The head request on that key must return without throwing before Pic is set.
                    // Any exception is logged, a failure message is shown and Pic keeps its old
                    // value.
                    var result = CosXmlHelper.GetCosXml().HeadObject(meta); // result.eTag是文件的哈希值

                    userAddWindowModel.Pic = "https://photos.example/" + photoId.ToString() + ".jpg";
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex);
                    MessageWindowHelper.Show(this, "图片上传失败");
                }
            }
        }

        private async void Scan_Click(object sender, RoutedEventArgs e)
        {
            Guid photoId = Guid.NewGuid();
            var scanToPhoneWindow = new ScanToPhoneWindow(photoId.ToString() + ".jpg")
            {
                Owner = this
            };
            if (scanToPhoneWindow.ShowDialog() == true)
            {
                // No COS call is made here. Pic takes the URL for the generated name whenever
                // ScanToPhoneWindow returns true.
                userAddWindowModel.Pic = "https://photos.example/" + photoId.ToString() + ".jpg";
            }
        }

        private void Show_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace Pic opens nothing.
            if (string.IsNullOrWhiteSpace(userAddWindowModel.Pic))
            {
                return;
            }
            new PicWindow(userAddWindowModel.Pic)
            {
                Owner = this
            }.ShowDialog();
        }

        private async void Image_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "PNG|*.png|JPG|*.jpg|JPEG|*.jpeg";

            if (openFileDialog.ShowDialog() == true)
            {
                // The key always ends in .jpg whatever file was picked, so a chosen .png is
                // uploaded under a .jpg name.
                var fileName = Guid.NewGuid().ToString() + ".jpg";

                try
                {
                    string bucket = "YOUR_BUCKET-APPID"; //存储桶名称，由bucketname-appid组成，可以在COS控制台查看（https://console.cloud.tencent.com/cos5/bucket）
                    string key = fileName; ////示例：exampledir1/exampleobject.txt 或者 exampleobject.txt 存储在COS的对象键（Key）。 在 COS 控制台中，对象键（Key）是对象（Object）在存储桶中的完整路径，路径包括目录和文件名。例如事例中对象的键，存储在 exampledir1 下，因此键为 exampledir1/exampleobject.txt，如果存储在根目录下，即文件名： exampleobject.txt。详情请参考 https://www.qcloud.com/document/product/436/13324
                    string srcPath = openFileDialog.FileName; //上传文件的本地绝对路径
                    //调用简单上传对象接口
                    var result = CosXmlHelper.GetCosXml().PutObject(new PutObjectRequest(bucket, key, srcPath));
                    // Pic changes only after PutObject returns. If the upload throws, the catch
                    // logs the error and the previous picture stays.
                    userAddWindowModel.Pic = "https://photos.example/" + fileName;
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex);
                    MessageWindowHelper.Show(this, "图片上传失败");
                }
            }
        }
    }
}

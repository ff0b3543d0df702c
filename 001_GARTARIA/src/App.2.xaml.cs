using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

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

        private async void opreate_RechargeClick(object sender, RoutedEventArgs e)
        {
            ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            if (Validator.TryValidateObject(operateRechargeWindowModel, new ValidationContext(operateRechargeWindowModel), validationResults, true) == false)
            {
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
                return;
            }

            var userTradeId = Guid.NewGuid();

            using var db = SqlSugarClientHelper.NewSqlSugarClient();

            var member = await db.Queryable<DatabaseModels.Users>().FirstAsync(d => d.Id == operateRechargeWindowModel.User.Id);

            var balance = member.Balance;
            member.Balance += operateRechargeWindowModel.Amount;

            try
            {
                db.BeginTran();

                await db.Updateable(member).ExecuteCommandAsync();

                var userTrade = new UserTrades() { AccountId = App.Session.AccountId, Amount = operateRechargeWindowModel.Amount, Balance = member.Balance, CTime = DateTime.Now, Id = userTradeId, Note = operateRechargeWindowModel.Note, StoreId = App.Session.StoreId.Value, Type = "充值", UserId = member.Id, OrderNumber = "" };
                await db.Insertable(userTrade).ExecuteCommandAsync();

                await db.Insertable(new UserOperates() { Id = Guid.NewGuid(), UserId = member.Id, StoreId = App.Session.StoreId.Value, AccountId = App.Session.AccountId, Amount = operateRechargeWindowModel.Amount, Count = 1, Desc = $"会员余额（￥{balance:f2}→￥{member.Balance:f2}）", Operate = "充值", OTime = DateTime.Now }).ExecuteCommandAsync();

                userTrade = await db.Queryable<UserTrades>().Where(d => d.Id == userTrade.Id).FirstAsync();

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

            MessageWindowHelper.Show(this, "充值成功！");

            if (App.Session.StorePrint)
            {
                PrintWindow printWindow = new PrintWindow(userTradeId)
                {
                    Owner = this
                };
                printWindow.ShowDialog();
            }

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

    /// <summary>
    /// 密码辅助
    /// </summary>
    public class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                string newValue = (string)e.NewValue;
                if (passwordBox.Password != newValue)
                {
                    passwordBox.Password = newValue;
                }
            }
        }

        public static string GetPassword(DependencyObject dp) => (string)dp.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject dp, string value) => dp.SetValue(PasswordProperty, value);
    }

    /// <summary>
    /// PasswordBox 自定义
    /// </summary>
    public class PasswordBoxBehavior : Microsoft.Xaml.Behaviors.Behavior<PasswordBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PasswordChanged += OnPasswordChanged;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                string password = PasswordBoxHelper.GetPassword(passwordBox);

                if (passwordBox.Password != password)
                {
                    PasswordBoxHelper.SetPassword(passwordBox, passwordBox.Password);
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }
    }

    /// <summary>
    /// 拍照窗口
    /// </summary>
    public partial class PhotographWindow : Window
    {
        private string workId;
        private readonly System.Windows.Threading.DispatcherTimer dispatcherTimer = new()
        {
            Interval = new TimeSpan(0, 0, 0, 0, 50)
        };
        private readonly OpenCvSharp.Mat src = new();

        public PhotographWindow(string workId)
        {
            InitializeComponent();

            this.workId = workId;
        }

        private OpenCvSharp.FrameSource frame;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                frame = OpenCvSharp.Cv2.CreateFrameSource_Camera(0);
                dispatcherTimer.Tick += DispatcherTimer_Tick;
                dispatcherTimer.Start();
            }
            catch
            {
                MessageWindowHelper.Show(this, "摄像头打开失败:请检查摄像头设备！");
                Close();
            }
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            frame.NextFrame(src);
            using System.Drawing.Bitmap cameraData = OpenCvSharp.Extensions.BitmapConverter.ToBitmap(src);
            iCamera.Source = BitmapToBitmapImage(cameraData);
        }

        public System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            System.IO.MemoryStream iStream = new();
            bitmap.Save(iStream, System.Drawing.Imaging.ImageFormat.Png);
            System.Windows.Media.Imaging.BitmapImage newBitmap = new();
            newBitmap.BeginInit();
            newBitmap.StreamSource = iStream;
            newBitmap.EndInit();
            return newBitmap;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (iPicture.Source == null)
            {
                MessageWindowHelper.Show(this, "请先拍照");
                return;
            }

            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".jpg");
            var jpgEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            jpgEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create((System.Windows.Media.Imaging.BitmapSource)iPicture.Source));

            using var fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
            jpgEncoder.Save(fs);
            fs.Close();

            try
            {
                COSXML.Model.Object.PutObjectRequest request = new("your-bucket-appid", workId, file);
                request.SetCosProgressCallback((long completed, long total) =>
                {
                });
                _ = CosXmlHelper.GetCosXml().PutObject(request);
                DialogResult = true;
                Close();
            }
            catch (COSXML.CosException.CosClientException)
            {
                MessageWindowHelper.Show(this, "图片上传失败");
            }
            catch (COSXML.CosException.CosServerException)
            {
                MessageWindowHelper.Show(this, "图片上传失败");
            }
            finally
            {
                File.Delete(file);
            }
        }

        private void Camera_Click(object sender, RoutedEventArgs e) => iPicture.Source = iCamera.Source?.Clone();

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
            frame?.Dispose();
            src.Dispose();
        }
    }

    /// <summary>
    /// 图片路径为空时由图片替代
    /// </summary>
    public class PicValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) ? $"pack://siteoforigin:,,,/{parameter ?? "image.png"}" : value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// PicWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PicWindow : Window
    {
        private readonly ViewModels.PicWindowModel picWindowModel = App.Current.Services.GetService<ViewModels.PicWindowModel>();

        public PicWindow(string pic)
        {
            InitializeComponent();

            DataContext = picWindowModel;
            picWindowModel.Pic = pic;
        }
    }
}

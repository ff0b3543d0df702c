/*
 * Lets a phone upload an image for a given work id and then confirms the upload. Window_Loaded
 * encodes an upload page address that carries the work id into a QR code and saves it to a temp
 * file named after the work id. It then gives that path to the view model for display. OK_Click
 * looks for an object keyed by the same work id in COS storage and closes with DialogResult true
 * only when it is found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using CommunityToolkit.Mvvm.Input;

using COSXML.Model.Object;

using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;
using QRCoder;
using System.IO;

namespace GARTARIA
{
    /// <summary>
    /// ScanToPhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScanToPhoneWindow : Window
    {
        private readonly ScanToPhoneWindowModel scanToPhoneWindowModel
        = App.Current.Services.GetService<ScanToPhoneWindowModel>()!;
        private string workId;
        public ScanToPhoneWindow(string workId)
        {
            InitializeComponent();
            this.DataContext = scanToPhoneWindowModel;
            this.workId = workId;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string fileName = System.IO.Path.GetTempPath() + workId;

            // The bitmap is disposed when the method ends, after it has been saved, so the view
            // model gets only the file path.
            using var qrcode = QRCodeHelper.NewQrcode("https://scan-upload.example/imgupload.html?workid=" + workId);
            qrcode.Save(fileName);
            scanToPhoneWindowModel.QrCodeFileName = fileName;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string bucket = "<cos-bucket-name>";
                string key = workId;

                HeadObjectRequest headObjectRequest =
                    new HeadObjectRequest(bucket, key);
                // Success here is the only path to DialogResult true; any COS client or server
                // exception shows the not-uploaded-yet message and leaves the window open for
                // another try.
                CosXmlHelper.GetCosXml().HeadObject(headObjectRequest);

                this.DialogResult=true;
                this.Close();
            }
            catch (COSXML.CosException.CosClientException)
            {
                MessageWindowHelper.Show(this,
                    "你还没上传呢！",false);
            }
            catch (COSXML.CosException.CosServerException)
            {
                MessageWindowHelper.Show(this,
                    "你还没上传呢！",false);
            }
        }
    }
}

/*
 * Captures a photo. On load it opens camera 0 through OpenCvSharp, and a 50 ms DispatcherTimer
 * grabs each frame into the shared Mat, converts it to a PNG-backed BitmapImage and shows it in
 * iCamera. Camera_Click copies the current preview into iPicture. OK encodes that picture as JPEG
 * into a temporary file, uploads it through CosXmlHelper with workId as the object key, and then
 * deletes the file. Closing the window stops the timer and releases the camera and the Mat.
 */
using System;
using System.IO;
using System.Windows;

namespace GARTARIA
{
    /// <summary>
    /// 拍照窗口
    /// </summary>
    public partial class PhotographWindow : Window
    {
        private string workId;
        /// <summary>
        /// Ticks on the UI thread every 50 ms, which gives about 20 preview frames a second.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer dispatcherTimer = new()
        {
            Interval = new TimeSpan(0, 0, 0, 0, 50)
        };
        /// <summary>
        /// One Mat is reused for every frame and is disposed when the window closes.
        /// </summary>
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
                // If opening the camera throws, the window reports the failure and closes, and the
                // timer is never started.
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
            // Round-trips the frame through PNG in memory to turn a GDI bitmap into a WPF image
            // source.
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

            // A random name in the temp folder; the finally block deletes the file whether or not
            // the upload succeeds.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".jpg");
            var jpgEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            jpgEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create((System.Windows.Media.Imaging.BitmapSource)iPicture.Source));

            using var fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
            jpgEncoder.Save(fs);
            // Closed here explicitly because the using declaration would dispose the stream only
            // at method end, after File.Delete in finally.
            fs.Close();

            try
            {
                COSXML.Model.Object.PutObjectRequest request = new("your-bucket-appid", workId, file);
                request.SetCosProgressCallback((long completed, long total) =>
                {
                });
                // Only CosClientException and CosServerException are caught. On either one the
                // dialog stays open, so the user can try again.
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

        /// <summary>
        /// Stores a copy of the latest preview frame. Before the first frame arrives it stores
        /// null, which OK_Click rejects.
        /// </summary>
        private void Camera_Click(object sender, RoutedEventArgs e) => iPicture.Source = iCamera.Source?.Clone();

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (dispatcherTimer.IsEnabled)
            {
                // The timer is stopped before frame is disposed, so no later tick calls NextFrame
                // on a disposed source.
                dispatcherTimer.Stop();
            }
            frame?.Dispose();
            src.Dispose();
        }
    }
}

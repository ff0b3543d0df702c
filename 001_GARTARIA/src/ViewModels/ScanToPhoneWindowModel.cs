/*
 * Holds the phone-upload window's title and the file name of the code image the view shows, both
 * as bindable properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OpenCvSharp;
using QRCoder;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Windows;
using GARTARIA;
using CommunityToolkit.Mvvm.Messaging;
using SqlSugar;
using GARTARIA.DatabaseModels;

namespace GARTARIA.ViewModels
{
    public partial class ScanToPhoneWindowModel : ObservableObject
    {
        public ScanToPhoneWindowModel()
        {
            WindowTitle = "扫码上传";
        }

        /// <summary>
        /// Null until a file name is assigned.
        /// </summary>
        [ObservableProperty]
        public string? qrCodeFileName;

        [ObservableProperty]
        public string? windowTitle;

    }
}

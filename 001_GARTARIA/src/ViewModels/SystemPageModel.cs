/*
 * Copies the application-wide version, contact, licence expiry and device and authorisation codes
 * into bindable properties when the page model is built. The edit field and cancel button start in
 * a locked display state. Values are read once in the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GARTARIA.Models;
using System.Windows;
using System.Windows.Threading;

namespace GARTARIA.ViewModels
{
    public partial class SystemPageModel : ObservableObject
    {

        [ObservableProperty]
        public string? processVersion;

        [ObservableProperty]
        public string? expire;

        [ObservableProperty]
        public string? contact;

        [ObservableProperty]
        public string? deviceId;

        [ObservableProperty]
        public string? authCode;

        [ObservableProperty]
        public bool editIsReadOnly;

        [ObservableProperty]
        public Thickness editBorderThickness;

        [ObservableProperty]
        public string? editText;

        [ObservableProperty]
        public Visibility cancelVisibility;

        public SystemPageModel()
        {
            ProcessVersion = App.ProcessVersion;
            Contact = App.Contact;
            // Shows the date followed by the days left, rounded with f0; an expiry 30 days after
            // today gives "(30天)", and a past expiry gives a negative count.
            Expire = $"{App.Expire:yyyy年MM月dd日}({((App.Expire - DateTime.Today).TotalDays):f0}天)";
            DeviceId = App.DeviceId.ToUpper();
            AuthCode = App.AuthCode.ToUpper();

            // Display mode: the field is read-only and borderless, and cancel stays hidden.
            EditIsReadOnly = true;
            EditBorderThickness = new Thickness(0);
            EditText = "修改";
            CancelVisibility = Visibility.Collapsed;
        }


    }
}

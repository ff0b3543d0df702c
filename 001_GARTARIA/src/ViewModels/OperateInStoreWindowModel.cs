/*
 * Holds the entry form: the member, the time of entry and a note; Operate_InStoreWindow writes the
 * entry and supplies WindowSizeCommand once it has loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace GARTARIA.ViewModels
{
    public partial class OperateInStoreWindowModel : ObservableObject
    {
        [ObservableProperty]
        public UserInfoModel? user;

        [ObservableProperty]
        public DateTime iTime;

        [ObservableProperty]
        public string? note;

        [ObservableProperty]
        public string? windowTitle;

        [ObservableProperty]
        public RelayCommand? windowSizeCommand;

        public OperateInStoreWindowModel()
        {
            WindowTitle = "进场";
        }
    }
}

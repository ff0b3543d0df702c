/*
 * Holds an observable pair of an integer type and its display name for data binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GARTARIA.ViewModels
{
    public partial class ICTypeModel : ObservableObject
    {
        [ObservableProperty]
        public int type;
        [ObservableProperty]
        public string name;
    }
}

/*
 * Holds one gender option whose Name change notifies bound views.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GARTARIA.ViewModels
{
    public partial class SexModel : ObservableObject
    {
        [ObservableProperty]
        public string? name;
    }
}

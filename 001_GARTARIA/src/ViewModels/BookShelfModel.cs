/*
 * Holds a bookshelf name that notifies bound views when it changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GARTARIA.ViewModels
{
    public partial class BookShelfModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a Name property that raises change notifications.
        /// </summary>
        [ObservableProperty]
        public string name;
    }
}

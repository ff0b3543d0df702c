/*
 * Holds the picture a PicWindow shows.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GARTARIA.ViewModels
{
    public partial class PicWindowModel : ObservableObject
    {
        /// <summary>
        /// The generated Pic property, not this field, raises PropertyChanged, so the view must
        /// bind to Pic for a new picture to show.
        /// </summary>
        [ObservableProperty]
        public string? pic;

        [ObservableProperty]
        public string? windowTitle;

        public PicWindowModel()
        {
            WindowTitle = "查看图片";
        }
    }
}

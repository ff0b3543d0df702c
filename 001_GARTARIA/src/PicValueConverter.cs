/*
 * Binding converter for images. A null or empty path becomes a pack site-of-origin URI built from
 * the converter parameter, or from image.png when no parameter is given. ConvertBack is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GARTARIA
{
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
}

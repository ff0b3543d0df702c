/*
 * Binding converter that turns an image address into a source the view can show. An empty or null
 * value falls back to a bundled placeholder picture, and addresses on one fixed image host get a
 * width query added.
 */
using System;
using System.Windows.Data;

namespace GARTARIA
{
    public class HttpPicValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(string.IsNullOrEmpty(value?.ToString()))
            {
                return "pack://siteoforigin:,,,/student.png";
            }
            var url = value.ToString();
            if(url.StartsWith("http://images.example:3270"))
            {
                // If the parameter is 120, a matching address gets "?width=120" appended, and any
                // other address is returned unchanged.
                return url + "?width=" + parameter;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

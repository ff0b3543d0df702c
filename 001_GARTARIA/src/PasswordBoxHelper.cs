/*
 * Defines an attached string property, Password, defaulting to empty, that XAML can bind. When it
 * changes on a PasswordBox, the new value is written into the box, which completes the two-way
 * link with PasswordBoxBehavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// 密码辅助
    /// </summary>
    public class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                string newValue = (string)e.NewValue;
                // Skipped when the values are equal, so a value that came from the box itself is
                // not written back and does not raise PasswordChanged again.
                if (passwordBox.Password != newValue)
                {
                    passwordBox.Password = newValue;
                }
            }
        }

        public static string GetPassword(DependencyObject dp) => (string)dp.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject dp, string value) => dp.SetValue(PasswordProperty, value);
    }
}

/*
 * Keeps PasswordBoxHelper's attached Password property in step with the Password of a PasswordBox,
 * which is not a dependency property and cannot be bound. This behavior copies typed text into the
 * attached property, and PasswordBoxHelper copies changes the other way.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// PasswordBox 自定义
    /// </summary>
    public class PasswordBoxBehavior : Microsoft.Xaml.Behaviors.Behavior<PasswordBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PasswordChanged += OnPasswordChanged;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                string password = PasswordBoxHelper.GetPassword(passwordBox);

                // The comparison breaks the loop: setting the attached property runs
                // PasswordBoxHelper's callback, which writes back only when the values differ.
                if (passwordBox.Password != password)
                {
                    PasswordBoxHelper.SetPassword(passwordBox, passwordBox.Password);
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }
    }
}

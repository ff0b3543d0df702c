/*
 * Stand-in for MahApps.Metro, a UI toolkit this build does without: only the extension TryFindParent<T>, the
 * nearest ancestor of type T in the visual tree, else in the logical tree; null when there is none.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MahApps.Metro.Controls;

public static class TreeHelper
{
    public static T? TryFindParent<T>(this DependencyObject child) where T : DependencyObject
    {
        var parent = child is Visual or Visual3D ? VisualTreeHelper.GetParent(child) : null;
        parent ??= LogicalTreeHelper.GetParent(child);
        return parent switch
        {
            null => null,
            T found => found,
            _ => parent.TryFindParent<T>()
        };
    }
}

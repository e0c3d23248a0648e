/*
 * Lazily walks the WPF visual tree. VisualChildren yields a node's direct children in index order.
 * VisualDescendants walks depth-first in pre-order, yielding each child before that child's own
 * subtree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Igra.Extension;

public static class DependencyObjectExtensions
{
    public static IEnumerable<DependencyObject> VisualChildren(this DependencyObject dependencyObject)
    {
        var childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject);

        for (var i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(dependencyObject, i);

            yield return child;
        }
    }

    /// <summary>
    /// Each tree level adds one nested iterator, so the cost per yielded node grows with depth.
    /// </summary>
    public static IEnumerable<DependencyObject> VisualDescendants(this DependencyObject dependencyObject)
    {
        foreach (var child in dependencyObject.VisualChildren())
        {
            yield return child;

            foreach (var descendant in child.VisualDescendants())
            {
                yield return descendant;
            }
        }
    }
}

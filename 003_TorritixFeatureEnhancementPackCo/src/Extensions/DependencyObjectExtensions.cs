/*
 * Helpers that walk WPF trees to find the nearest ancestor or the first descendant of a given
 * type, recursing one level per call.
 */
using System.Windows;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Extensions
{
public static class DependencyObjectExtensions
{
	public static T FindVisualAncestorOrSelf<T>(this DependencyObject dependencyObject)
		where T : DependencyObject
	{
		// The search begins at the parent, so the object itself is never tested, and it returns
		// null once the root is passed.
		DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);

		if (parent == null || parent is T)
			return parent as T;

		return FindVisualAncestorOrSelf<T>(parent);
	}

	public static T FindAncestorOrSelf<T>(this FrameworkContentElement dependencyObject)
		where T : DependencyObject
	{
		FrameworkContentElement parent = dependencyObject.Parent as FrameworkContentElement;

		// When the logical parent is not a content element, for example a panel hosting the
		// element, the search goes on in the visual tree above that parent.
		if (parent == null && dependencyObject.Parent != null)
			return FindVisualAncestorOrSelf<T>(dependencyObject.Parent);

		// Only the exact type matches here, so subclasses of T are passed over, whereas the visual
		// search uses "is".
		if (parent == null || parent.GetType() == typeof(T))
			return parent as T;

		return FindAncestorOrSelf<T>(parent);
	}

	public static T FindChildOrSelf<T>(this DependencyObject dependencyObject)
		where T : DependencyObject
	{

		// Depth-first: each child is tested and then its subtree is searched before the next
		// sibling, so the first match in that order is returned.
		for (int ChildIndex = 0; ChildIndex < VisualTreeHelper.GetChildrenCount(dependencyObject); ChildIndex++)
		{
			// Get Child
			var child = VisualTreeHelper.GetChild(dependencyObject, ChildIndex);
			if (child.GetType() == typeof(T))
				return child as T;

			T returnObj = FindChildOrSelf<T>(child);
		
			if (returnObj != default(T))
				return returnObj;
		}
		return default(T);
	}
}
}

/*
 * Gives a ListView alternating row backgrounds by turning an item container into a color string,
 * chosen from the row's position and a "Light" or "Dark" parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace Torritix.FeatureEnhancementPack.Common.Framework.Converters
{
[ValueConversion(typeof(ListViewItem), typeof(string))]
public class ListViewItemBackgroundConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter,
	  System.Globalization.CultureInfo culture)
	{
		ListViewItem listViewItem = value as ListViewItem;

		if (listViewItem != null)
		{
			ListView listView = ItemsControl.ItemsControlFromItemContainer(listViewItem)
									 as ListView;
			// The index comes from the owning ListView's generator, so rows 0, 2 and 4 take the
			// first pair of colors and rows 1, 3 and 5 the second.
			int index = listView.ItemContainerGenerator.IndexFromContainer(listViewItem);

			// Alternate the Color of each item
			if ((index%2) == 0)
			{
				switch (parameter.ToString())
				{
					case "Light":
						return "#FFFFFF";
					case "Dark":
						return "#10FFFFFF";
				}
			}
			else
			{
				switch (parameter.ToString())
				{
					case "Light":
						return "#10000000";
					case "Dark":
						return "#30FFFFFF";
				}
			}
		}
		// Reached when the value is not a ListViewItem or when the parameter names neither theme.
		return "#FFFFFFFF";
	}

	public object ConvertBack(object value, Type targetType, object parameter, 
		System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
}

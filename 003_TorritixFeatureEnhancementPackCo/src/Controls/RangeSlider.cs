using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
/// <summary>
/// This control extends the standard WPF slider.  In addition to the
/// ability to just drag a thumb between a min and max, this control
/// will have a range defined by a string that resolves to a string.
/// 
/// As the thumb slides, as the thumb goes between one range boundary
/// into another, the designated string in it's place will be displayed
/// in place of the thumb.
/// 
/// The width control's minimum should be 41 for the control to
/// appear as a standard slider in the area of the thumb travel. 
/// Additional width below 41 will be used to display the range
/// string values. 
/// </summary>
public class RangeSlider : Slider
{
	/// <summary>
	/// Dependancy Property to define the range of values as
	/// a string array in the format:
	/// 
	/// 0:10%
	/// 30:20%
	/// 60:30%
	///
	/// Where the first part of the string,
	/// (the part before the colon), represents
	/// the value of the slider for which the second
	/// part of the string (the part atfter the colon) 
	/// is true.
	/// </summary>
	public static DependencyProperty RangesProperty =
		DependencyProperty.Register(
			"Ranges", typeof(string[]),
		    typeof(RangeSlider),
		    new PropertyMetadata(
			    new PropertyChangedCallback(OnRangesChanged)));

	/// <summary>
	/// Property accessor for <see cref="RangesProperty" />.
	/// </summary>
	public string[] Ranges 
	{
		get
		{
			return GetValue(RangesProperty) as string[];
		}
		set
		{
			SetValue(RangesProperty, value);
		}
	}

	/// <summary>
	/// Starting away from typical values means the first ValueChanged is not skipped;
	/// OnRangesChanged forces an update anyway.
	/// </summary>
	double sliderCurrentValue = 0.5;
	string sliderCurrentString = string.Empty;

	bool isBlock1 = false;
	TextBlock block1 = null;
	TextBlock block2 = null;

	List<KeyValuePair<double, string>> ranges = null;

	#region Constructor

	/// <summary>          
	/// No-param constructor.
	/// </summary>
	public RangeSlider() :
		base()
	{
		Viewbox vbox = new Viewbox();

		Grid grid = new Grid();
		grid.Margin = new Thickness(4, 0, 4, 0);

		block1 = new TextBlock();
		block1.Foreground = Brushes.White;
		block1.FontSize = 21;
		block1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
		block1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
		block1.FontWeight = FontWeights.Bold;
		block1.Effect = new DropShadowEffect() { Opacity = 0.6, ShadowDepth = 1 };

		block2 = new TextBlock();
		block2.Opacity = 0;
		block2.Foreground = Brushes.White;
		block2.FontSize = 21;
		block2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
		block2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
		block2.FontWeight = FontWeights.Bold;
		block2.Effect = new DropShadowEffect() { Opacity = 0.6, ShadowDepth = 1 };

		grid.Children.Add(block1);
		grid.Children.Add(block2);

		vbox.Child = grid;

		// Nothing in this class adds the label Viewbox to the visual tree, so it is reachable only
		// through Tag.
		Tag = vbox;

		// Shifts the whole slider 41 units right, the same 41 the class summary gives as the thumb
		// travel width.
		RenderTransform = new TranslateTransform(41, 0);

		ranges = new List<KeyValuePair<double, string>>();

		ValueChanged += new RoutedPropertyChangedEventHandler<double>(RangeSlider_ValueChanged);
	}

	#endregion

	/// <summary>
	/// Callback to fire if <see cref="RangesProperty" />
	/// is changed.
	/// </summary>
	private static void OnRangesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
	{
		RangeSlider slider = sender as RangeSlider;
		// A null or empty array leaves the previously parsed ranges and the current label
		// untouched.
		if (slider.Ranges != null &&
			slider.Ranges.Length > 0)
		{
			// Replace any previously parsed ranges
			slider.ranges.Clear();

			foreach (string range in slider.Ranges)
			{
				// Every entry needs a colon; without one pos is -1 and Substring throws.
				// The key is parsed with the invariant culture, so "0.5" reads the same everywhere.
				int pos = range.IndexOf(":");
				double key = double.Parse(range.Substring(0, pos), System.Globalization.CultureInfo.InvariantCulture);
				string value = range.Substring(pos+1);

				// Add key value pair to list
				slider.ranges.Add(new KeyValuePair<double, string>(key, value));
			}

			// Initialize Range
			if(slider.ranges.Count > 0)
				slider.ValueChangedCore(slider.Value, true);
		}
	}

	/// <summary>
	/// Event firece when the value on the slider has changed.
	/// </summary>
	void RangeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		double newValue = e.NewValue;

		ValueChangedCore(newValue, false);
	}

	void ValueChangedCore(double newValue, bool isForce)
	{
		if (newValue != sliderCurrentValue || isForce)
		{
			string desiredString = string.Empty;

			// Picks the last key not above the value, so keys must be in ascending order. With 0,
			// 30 and 60, a value of 45 gives "20%"; a value below every key gives an empty label.
			for (int i = ranges.Count - 1; i >= 0; --i)
			{
				if (newValue >= ranges[i].Key)
				{
					desiredString = ranges[i].Value;
					break;
				}
			}

			sliderCurrentValue = newValue;

			// If current range is different
			if (desiredString != sliderCurrentString || isForce)
			{
				sliderCurrentString = desiredString;

				// Toggle block
				isBlock1 = !isBlock1;

				if (isBlock1)
				{
					block1.Text = desiredString;

					FadeOut(block2);
					FadeIn(block1);

				}
				else
				{
					block2.Text = desiredString;

					FadeOut(block1);
					FadeIn(block2);
				}
			}
		}
	}

	/// <summary>
	/// No From value is set, so an interrupted fade continues from the current opacity and replaces
	/// the earlier animation on that property.
	/// </summary>
	private void FadeIn(FrameworkElement element)
	{
		// Fade in element
		DoubleAnimation animation =
			new DoubleAnimation(1,
				new Duration(
				TimeSpan.FromMilliseconds(400)));

		// Play Fade In Animation
		element.BeginAnimation(
			UIElement.OpacityProperty,
			animation);
	}

	private void FadeOut(FrameworkElement element)
	{
		// Fade out element
		DoubleAnimation animation =
			new DoubleAnimation(0,
				new Duration(
				TimeSpan.FromMilliseconds(300)));

		// Play Fade Out Animation
		element.BeginAnimation(
			UIElement.OpacityProperty,
			animation);
	}

}
}

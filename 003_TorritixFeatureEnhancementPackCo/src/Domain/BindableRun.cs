using System.Windows.Documents;
using System.Windows;
using System.Windows.Media.Effects;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Domain
{
/// <summary>
/// This class adds a bindable BoundText property to the Run class; changes to it
/// are copied into the Text of the Run.
/// </summary>
public class BindableRun : Run
{
	public static readonly DependencyProperty BoundTextProperty =
		DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun),
		new PropertyMetadata(OnBoundTextChanged));
	public string BoundText
	{
		get { return (string)GetValue(BoundTextProperty); }
		set { SetValue(BoundTextProperty, value); }
	}
	/// <summary>
	/// Copies one way only: edits to Text never flow back to BoundText, and a null value is passed
	/// straight through.
	/// </summary>
	static void OnBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((Run)d).Text = (string)e.NewValue;
	}
}
}

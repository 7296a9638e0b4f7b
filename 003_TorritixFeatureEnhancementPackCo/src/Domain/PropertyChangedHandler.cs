using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Domain
{
/// <summary>
/// This class allows registering a handler on a property changed within a calling class.
/// 
/// Init within the class using the constructor:
/// PropertyChangedHandler<classname> propHandler = new PropertyChangedHandler<classname>(this);
/// 
/// and register a handler for a property with this method, for example:
/// propHandler.RegisterHandler((() => property.Maximizable), thumb => thumb.Visibility = Visibility.Visible);
/// </summary>
/// <typeparam name="TSource"></typeparam>
public class PropertyChangedHandler<TSource> where TSource : INotifyPropertyChanged
{
	/// <summary>
	/// One handler per property name; registering the same name again replaces the earlier handler.
	/// </summary>
	private Dictionary<string, Action<TSource>> _handlers;

	public PropertyChangedHandler(INotifyPropertyChanged obj)
	{
		_handlers = new Dictionary<string, Action<TSource>>();
		// The source holds this object through the event for as long as the source lives, since
		// nothing unsubscribes.
		obj.PropertyChanged += OnPropertyChanged;
	}

	public void RegisterHandler<T>(Expression<Func<T>> propertyExpression, Action<TSource> handler)
	{
		// Only a plain member access such as () => x.Prop works; any other shape leaves
		// memberExpression null and throws on the next line.
		var memberExpression = propertyExpression.Body as MemberExpression;
		var name = memberExpression.Member.Name;
		_handlers[name] = handler;
	}

	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// A null or empty PropertyName means that every property changed, so every handler runs.
		if (string.IsNullOrEmpty(e.PropertyName))
		{
			foreach (Action<TSource> handler in _handlers.Values)
				handler((TSource)sender);
			return;
		}
		if (!_handlers.ContainsKey(e.PropertyName)) return;
		// Throws InvalidCastException if the event source is not a TSource.
		_handlers[e.PropertyName](((TSource)sender));
	}
}
}

/*
 * Base for objects that raise PropertyChanged. SetField stores a new value only when the default
 * equality comparer says it differs, then raises the event with the member name taken from a
 * selector lambda.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
namespace PriroRio
{
	public class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		protected virtual void OnPropertyChanged<T>(Expression<Func<T>> selectorExpression)
		{
			if (null == selectorExpression)
			{
				throw new ArgumentNullException("selectorExpression is NULL in NotifyPropertyChangedControl.OnPropertyChanged<T>(Expression<Func<T>> selectorExpression)");
			}
			if (null == ((MemberExpression)selectorExpression.Body))
			{
				throw new ArgumentException("The body must be a member expression");
			}
			// For () => Name the raised name is "Name"; a body that is not a member access fails
			// at the cast with InvalidCastException.
			OnPropertyChanged(((MemberExpression)selectorExpression.Body).Member.Name);
		}
		protected bool SetField<T>(ref T field, T value, Expression<Func<T>> selectorExpression)
		{
			// True only when the field changed and the event was raised.
			bool result = false;
			if (!EqualityComparer<T>.Default.Equals(field, value))
			{
				field = value;
				this.OnPropertyChanged<T>(selectorExpression);
				result = true;
			}
			return result;
		}
	}
}

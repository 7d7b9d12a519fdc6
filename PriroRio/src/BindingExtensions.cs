using System;
using System.Linq.Expressions;
using System.Windows.Forms;
namespace PriroRio
{
	/// <summary>
	/// This class performs template data binding using lambda expressions instead of hardcoded strings
	/// Much safer and easier to refactor
	/// binding.Add(clsVarsOrTags, tag => tag.TextBox_Variable, @var => @var.Associated_Variable, false);
	/// </summary>
	public static class BindingExtensions
	{
		#region Extension Methods
		/// <summary>
		/// The control side is typed as Control, so only members declared on Control, such as Text
		/// or Enabled, can be named. Use Add&lt;T, K&gt; for a derived control's own properties.
		/// </summary>
		public static Binding Add<T>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<Control, object>> controlExpression, Expression<Func<T, object>> objectExpression)
		{
			return Add<T>(dataBindings, dataSource, controlExpression, objectExpression, false);
		}
		/// <summary>
		/// Only the last member name of each lambda is used. s =&gt; s.Settings.DeviceName binds
		/// "DeviceName", not a path.
		/// </summary>
		public static Binding Add<T>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<Control, object>> controlExpression, Expression<Func<T, object>> objectExpression, bool formattingEnabled)
		{
			string strExpression = ProcessExpression(controlExpression.Body);
			string strObjectExpression = ProcessExpression(objectExpression.Body);
			// Default update modes apply, as with a string-based ControlBindingsCollection.Add.
			return dataBindings.Add(strExpression, dataSource, strObjectExpression, formattingEnabled);
		}
		/// <summary>
		/// This class performs template data binding using lambda expressions instead of hardcoded strings
		/// Much safer and easier to refactor
		/// binding.Add(clsVarsOrTags, tag => tag.TextBox_Variable, @var => @var.Associated_Variable, false);
		/// </summary>
		/// <typeparam name="T">Type of the object from the Object variable Lambda Expression</typeparam>
		/// <typeparam name="K">Type of the object from the Control Lambda expression</typeparam>
		/// <param name="dataBindings">The CtonrolBindingsCollection that is to be extended</param>
		/// <param name="dataSource">The Object that is the DataSource</param>
		/// <param name="controlExpression">Lambda Expression from the Control to bind to</param>
		/// <param name="objectExpression">Lambda Expression from the object to bind from</param>
		public static Binding Add<T, K>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<K, object>> controlExpression, Expression<Func<T, object>> objectExpression)
		{
			// K is the control type, for example Add<FirmwareSettings, TextBox>(settings, c =>
			// c.Text, s => s.DeviceName). Formatting is off.
			return Add<T, K>(dataBindings, dataSource, controlExpression, objectExpression, false);
		}
		/// <summary>
		/// This class performs template data binding using lambda expressions instead of hardcoded strings
		/// Much safer and easier to refactor
		/// binding.Add(clsVarsOrTags, tag => tag.TextBox_Variable, @var => @var.Associated_Variable, false);
		/// </summary>
		/// <typeparam name="T">Type of the object from the Object variable Lambda Expression</typeparam>
		/// <typeparam name="K">Type of the object from the Control Lambda expression</typeparam>
		/// <param name="dataBindings">The CtonrolBindingsCollection that is to be extended</param>
		/// <param name="dataSource">The Object that is the DataSource</param>
		/// <param name="controlExpression">Lambda Expression from the Control to bind to</param>
		/// <param name="objectExpression">Lambda Expression from the object to bind from</param>
		/// <param name="dataSourceUpdateMode">Mode to which the underlaying data source will update the control automatically</param>
		public static Binding Add<T, K>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<K, object>> controlExpression, Expression<Func<T, object>> objectExpression, DataSourceUpdateMode dataSourceUpdateMode, ControlUpdateMode controlUpdateMode = ControlUpdateMode.OnPropertyChanged)
		{
			// Formatting is off. The update modes are passed through unchanged.
			return Add<T, K>(dataBindings, dataSource, controlExpression, objectExpression, false, dataSourceUpdateMode, controlUpdateMode);
		}
		/// <summary>
		/// This class performs template data binding using lambda expressions instead of hardcoded strings
		/// Much safer and easier to refactor
		/// binding.Add(clsVarsOrTags, tag => tag.TextBox_Variable, @var => @var.Associated_Variable, false);
		/// </summary>
		/// <typeparam name="T">Type of the object from the Object variable Lambda Expression</typeparam>
		/// <typeparam name="K">Type of the object from the Control Lambda expression</typeparam>
		/// <param name="dataBindings">The CtonrolBindingsCollection that is to be extended</param>
		/// <param name="dataSource">The Object that is the DataSource</param>
		/// <param name="controlExpression">Lambda Expression from the Control to bind to</param>
		/// <param name="objectExpression">Lambda Expression from the object to bind from</param>
		/// <param name="formattingEnabled">Boolean whether or not formatting is enabled upon the data binding</param>
		public static Binding Add<T, K>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<K, object>> controlExpression, Expression<Func<T, object>> objectExpression, bool formattingEnabled)
		{
			string strExpression = ProcessExpression(controlExpression.Body);
			string strObjectExpression = ProcessExpression(objectExpression.Body);
			return dataBindings.Add(strExpression, dataSource, strObjectExpression, formattingEnabled);
		}
		/// <summary>
		/// This class performs template data binding using lambda expressions instead of hardcoded strings
		/// Much safer and easier to refactor
		/// binding.Add(clsVarsOrTags, tag => tag.TextBox_Variable, @var => @var.Associated_Variable, false);
		/// </summary>
		/// <typeparam name="T">Type of the object from the Object variable Lambda Expression</typeparam>
		/// <typeparam name="K">Type of the object from the Control Lambda expression</typeparam>
		/// <param name="dataBindings">The CtonrolBindingsCollection that is to be extended</param>
		/// <param name="dataSource">The Object that is the DataSource</param>
		/// <param name="controlExpression">Lambda Expression from the Control to bind to</param>
		/// <param name="objectExpression">Lambda Expression from the object to bind from</param>
		/// <param name="formattingEnabled">Boolean whether or not formatting is enabled upon the data binding</param>
		/// <param name="dataSourceUpdateMode">Mode to which the underlaying data source will update the control automatically</param>
		public static Binding Add<T, K>(this ControlBindingsCollection dataBindings, object dataSource, Expression<Func<K, object>> controlExpression, Expression<Func<T, object>> objectExpression, bool formattingEnabled, DataSourceUpdateMode dataSourceUpdateMode, ControlUpdateMode controlUpdateMode = ControlUpdateMode.OnPropertyChanged)
		{
			// The Binding is built here because the collection's Add overloads take no
			// ControlUpdateMode.
			string strExpression = ProcessExpression(controlExpression.Body);
			string strObjectExpression = ProcessExpression(objectExpression.Body);

			// dataSourceUpdateMode decides when control edits are written back to the source.
			Binding binding = new Binding(strExpression, dataSource, strObjectExpression, formattingEnabled, dataSourceUpdateMode);

			// This decides whether source changes refresh the control. The default,
			// OnPropertyChanged, refreshes on every change.
			binding.ControlUpdateMode = controlUpdateMode;

			// Adding binds at once. It throws if this control already has a binding for the same
			// property.
			dataBindings.Add(binding);

			return binding;
		}
		/// <summary>
		/// Cleaner syntax gets the string of the last part of the lambda expression to be used as part of a data binding.
		/// </summary>
		/// <param name="expression">Lambda expression (a Control's Property Selector)</param>
		/// <returns>Member name of the last part of the lambda expression as a string</returns>
		private static string ProcessExpression(System.Linq.Expressions.Expression expression)
		{
			string strReturn;
			// Lambdas return object, so value-type members such as s => s.FirmwareVersionMajor
			// arrive wrapped in a Convert node. Reference-type members arrive as a plain member
			// access.
			if (expression is MemberExpression)
			{

				strReturn = ((MemberExpression)expression).Member.Name;
			}
			else if (expression is UnaryExpression)
			{

				// The operand must itself be a member access, or the cast throws
				// InvalidCastException.
				strReturn = ((MemberExpression)((UnaryExpression)expression).Operand).Member.Name;
			}
			else
			{
				// Method calls, constants and other bodies cannot name a property and are
				// rejected.
				throw new InvalidOperationException("Unknown expression type error in DataBindingsExtensionMethods.Add<T, K>");
			}
			return strReturn;
		}
		#endregion
	}
}

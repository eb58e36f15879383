/*
 * Attached properties that let a PasswordBox take part in data binding through BoundPassword,
 * enabled per box by setting BindPassword to true. Enabling it subscribes HandlePasswordChanged,
 * which copies what the user types into BoundPassword; changes to BoundPassword coming from the
 * binding are written back into box.Password. The private UpdatingPassword flag marks a change
 * that started in the box, so it is not written back.
 */
using System.Windows;
using System.Windows.Controls;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Присоединённые свойства для привязки пароля PasswordBox.
	/// </summary>
	public static class PasswordBoxAssistant
	{
		#region Fields

		/// <summary>
		/// Changes reach the box only while BindPassword is true on it.
		/// </summary>
		public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached(
			"BoundPassword", typeof(string), typeof(PasswordBoxAssistant), new PropertyMetadata(string.Empty, OnBoundPasswordChanged)
			);

		public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached(
			"BindPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged)
			);

		/// <summary>
		/// Per-box latch, true only during HandlePasswordChanged.
		/// </summary>
		private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached(
			"UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false)
			);

		#endregion

		#region Auxiliary functions

		private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PasswordBox box = d as PasswordBox;

			if (box == null)
				return;

			if (GetBindPassword(d))
			{
				// Во избежание бесконечных рекурсий.
				box.PasswordChanged -= HandlePasswordChanged;

				// A non-string value becomes null here.
				string newPassword = e.NewValue as string;

				// Skipped when the change came from HandlePasswordChanged, since the box already
				// holds this value.
				if (!GetUpdatingPassword(box))
					box.Password = newPassword;

				// Re-subscribed after the assignment, so setting Password above does not raise
				// HandlePasswordChanged.
				box.PasswordChanged += HandlePasswordChanged;
			}
		}

		private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
		{
			PasswordBox box = dp as PasswordBox;

			if (box == null)
				return;

			bool wasBound = (bool)e.OldValue;
			bool needToBind = (bool)e.NewValue;

			// Unsubscribe and subscribe follow the old and new values, so toggling true to false
			// detaches the handler and false to true attaches it.
			if (wasBound)
				box.PasswordChanged -= HandlePasswordChanged;

			if (needToBind)
				box.PasswordChanged += HandlePasswordChanged;
		}

		private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
		{
			var box = sender as PasswordBox;

			// В случае обновления паролей в обоих направлениях(сначала - от представления к модели), уставнока данной защелки во избежание бесконечной рекурсии.
			SetUpdatingPassword(box, true);
			// This raises OnBoundPasswordChanged, which sees the latch set and does not write the
			// value back into the box.
			SetBoundPassword(box, box.Password);
			SetUpdatingPassword(box, false);
		}

		#endregion

		#region Attached properties

		public static void SetBindPassword(DependencyObject dp, bool value)
		{
			dp.SetValue(BindPassword, value);
		}

		public static bool GetBindPassword(DependencyObject dp)
		{
			return (bool)dp.GetValue(BindPassword);
		}

		public static string GetBoundPassword(DependencyObject dp)
		{
			return (string)dp.GetValue(BoundPassword);
		}

		public static void SetBoundPassword(DependencyObject dp, string value)
		{
			dp.SetValue(BoundPassword, value);
		}

		private static bool GetUpdatingPassword(DependencyObject dp)
		{
			return (bool)dp.GetValue(UpdatingPassword);
		}

		private static void SetUpdatingPassword(DependencyObject dp, bool value)
		{
			dp.SetValue(UpdatingPassword, value);
		}

		#endregion
	}
}

using System;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Абстрактная модель представления виджета
    /// </summary>
    /// <typeparam name="TWidget">Тип виджета</typeparam>
    public abstract class WidgetViewModelBase<TWidget> : ViewModelBase, IWidgetViewModel<TWidget>
        where TWidget : Widget
    {
        /// <summary>
        /// Catel registered properties; each getter and setter below goes through
        /// GetValue/SetValue, so change notification and OnPropertyChanged fire for them.
        /// </summary>
        public static readonly PropertyData WidgetProperty = RegisterProperty<WidgetViewModelBase<TWidget>, TWidget>(x => x.Widget);
        public static readonly PropertyData IsInEditModeProperty = RegisterProperty<WidgetViewModelBase<TWidget>, bool>(x => x.IsInEditMode);
        public static readonly PropertyData IsSuspendedProperty = RegisterProperty<WidgetViewModelBase<TWidget>, bool>(x => x.IsSuspended);
        public static readonly PropertyData IsFocusedProperty = RegisterProperty<WidgetViewModelBase<TWidget>, bool>(x => x.IsFocused);
        public static readonly PropertyData IsWindowActiveProperty = RegisterProperty<WidgetViewModelBase<TWidget>, bool>(x => x.IsWindowActive);

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="WidgetViewModelBase{TWidget}"/>
        /// </summary>
        /// <param name="widget">Виджет</param>
        /// <exception cref="ArgumentNullException"><paramref name="widget"/> имеет значение <c>null</c></exception>
        protected WidgetViewModelBase(TWidget widget)
        {
            // A widget is required: Widget has only a private setter, so the instance set here is
            // the one the view model keeps.
            Widget = widget ?? throw new ArgumentNullException(nameof(widget));
        }

        /// <summary>
        /// Виджет
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public TWidget Widget
        {
            get => GetValue<TWidget>(WidgetProperty);
            // SupportIEditableObject is off, so Catel does not begin, cancel or end edits on the
            // widget when the view model initializes, cancels or saves.
            private set => SetValue(WidgetProperty, value);
        }

        /// <summary>
        /// Включен ли режим редактирования
        /// </summary>
        public bool IsInEditMode
        {
            get => GetValue<bool>(IsInEditModeProperty);
            // Private setter: edit mode changes only through EnterEditMode and ExitEditMode.
            private set => SetValue(IsInEditModeProperty, value);
        }

        /// <summary>
        /// Состояние "подвиса"
        /// </summary>
        public bool IsSuspended
        {
            get => GetValue<bool>(IsSuspendedProperty);
            set => SetValue(IsSuspendedProperty, value);
        }

        /// <summary>
        /// Находится ли виджет в фокусе
        /// </summary>
        public bool IsFocused
        {
            get => GetValue<bool>(IsFocusedProperty);
            set => SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Активно ли окно виджета
        /// </summary>
        public bool IsWindowActive
        {
            get => GetValue<bool>(IsWindowActiveProperty);
            set => SetValue(IsWindowActiveProperty, value);
        }

        /// <summary>
        /// Можно ли выделить
        /// </summary>
        public virtual bool Focusable { get; }

        /// <summary>
        /// Можно ли редактировать
        /// </summary>
        public virtual bool CanEdit { get; } = true;

        /// <summary>
        /// Можно ли разворачивать
        /// </summary>
        public virtual bool CanExpand { get; } = true;

        /// <inheritdoc />
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            // Base call first, so Catel's own handling and change notification run before the
            // suspend hooks below.
            base.OnPropertyChanged(e);
            
            switch (e.PropertyName)
            {
                // Suspend or Unsuspend runs only when IsSuspended actually changes value; setting
                // the same value again calls neither.
                case nameof(IsSuspended):
                {
                    // Derived widgets release or restore their work in these overrides; the base
                    // hooks do nothing.
                    if (IsSuspended) Suspend();
                    else Unsuspend();
                    break;
                }
            }
        }

        /// <summary>
        /// Сделать виджет "подвиснутым"
        /// </summary>
        protected virtual void Suspend()
        {
        }

        /// <summary>
        /// Вернуть "рабочее состояние" подвиснувшего виджета
        /// </summary>
        protected virtual void Unsuspend()
        {
        }

        /// <summary>
        /// Доступ к редактированию свойств
        /// </summary>
        public void EnterEditMode() => IsInEditMode = true;
        
        /// <summary>
        /// Закрытие доступа к редактированию свойств
        /// </summary>
        public void ExitEditMode() => IsInEditMode = false;

        /// <inheritdoc />
        public virtual void OnEditWorkspaceMode()
        {
        }
    }
}

using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Интерфейс вью модели для реализации в виджете
    /// </summary>
    public interface IWidgetViewModel : IViewModel {
        
        /// <summary>
        /// Может ли виджет быть развернут на полный экран
        /// </summary>
        bool CanExpand { get; }

        /// <summary>
        /// CanEdit gates EnterEditMode; IsInEditMode reports the current mode.
        /// </summary>
        bool CanEdit { get; }

        bool IsInEditMode { get; }

        /// <summary>
        /// Если приостановлен, то нужно освободить временный ресурсы, используемые им.
        /// Например, видео ячейкам нужно перестать рендерить и отображать видео. 
        /// Это ускорит остальной код. 
        /// </summary>
        bool IsSuspended { get; set; }

        bool IsFocused { get; set; }

        /// <summary>
        /// Hot keys act only while the widget's window is active; the workspace hands it on.
        /// </summary>
        bool IsWindowActive { get; set; }

        /// <summary>
        /// Можно ли виджету фукусировать клавиатуру.
        /// Ставится в false, когда пользователь эдитирует настройки виджета, чтобы он не 
        /// воспринимал клаву, как клик по виджету.
        /// </summary>
        bool Focusable { get; }

        void EnterEditMode();

        void ExitEditMode();

        /// <summary>
        /// Called when the whole workspace enters edit mode, apart from the widget's own mode.
        /// </summary>
        void OnEditWorkspaceMode();
    }

    public interface IWidgetViewModel<out TWidget>:
        IWidgetViewModel
        where TWidget : Widget
    {
        /// <summary>
        /// Covariant, so a view model of a derived widget can be used as one of a base widget.
        /// </summary>
        TWidget Widget { get; }
    }
}

/*
 * A WPF window that serves as a Catel data window. A WindowLogic instance holds the view model,
 * and the window relays the logic's ViewModelChanged and PropertyChanged events. It also relays
 * its own Loaded, Unloaded and data-context changes to the IView contract. Whenever the view model
 * changes to one that is still open, the window subscribes to its ClosedAsync, so closing the view
 * model also closes the window.
 */
using Catel.MVVM;
using Catel.MVVM.Providers;
using Catel.MVVM.Views;
using Catel.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Catel.Windows.Data;
using System;

namespace TelreRex.UICommon
{
    public class CatelWindow : Window, IDataWindow
    {
        readonly WindowLogic _logic;

        private event EventHandler<EventArgs> ViewLoaded;
        private event EventHandler<EventArgs> ViewUnloaded;
        private event EventHandler<DataContextChangedEventArgs> ViewDataContextChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<EventArgs> ViewModelChanged;

        /// <summary>
        /// Explicit implementation is needed because Window already declares Loaded, Unloaded and
        /// DataContextChanged with routed or dependency-property handler types. The private backing
        /// events are raised from the WPF ones in the constructor.
        /// </summary>
        event EventHandler<EventArgs> IView.Loaded
        {
            add { ViewLoaded += value; }
            remove { ViewLoaded -= value; }
        }

        event EventHandler<EventArgs> IView.Unloaded
        {
            add { ViewUnloaded += value; }
            remove { ViewUnloaded -= value; }
        }

        event EventHandler<DataContextChangedEventArgs> IView.DataContextChanged
        {
            add { ViewDataContextChanged += value; }
            remove { ViewDataContextChanged -= value; }
        }

        /// <summary>
        /// Gets the view model for this view.
        /// </summary>
        /// <value>The view model.</value>
        public IViewModel ViewModel { get { return _logic.ViewModel; } }

        public CatelWindow() : this(null) { }

        public CatelWindow(IViewModel viewModel)
        {
            _logic = new WindowLogic(this, null, viewModel);
            _logic.ViewModelChanged += delegate (object s, EventArgs e) { ViewModelChanged?.Invoke(this, e); };

            _logic.PropertyChanged += delegate (object s, PropertyChangedEventArgs e) { PropertyChanged?.Invoke(this, e); };

            Loaded += delegate (object s, RoutedEventArgs e) { ViewLoaded?.Invoke(this, EventArgs.Empty); };
            Unloaded += delegate (object s, RoutedEventArgs e) { ViewUnloaded?.Invoke(this, EventArgs.Empty); };

            this.AddDataContextChangedHandler((s, e) => ViewDataContextChanged?.Invoke(this, new DataContextChangedEventArgs(e.OldValue, e.NewValue)));

            ViewModelChanged += OnViewModelChanged;
            // The direct call hooks up a view model present right after construction, even if no
            // change event follows.
            OnViewModelChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the view model has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnViewModelChanged(object sender, EventArgs e)
        {
            // A missing or already-closed view model gets no close handler.
            if (ViewModel != null && !ViewModel.IsClosed)
            {
                ViewModel.ClosedAsync += ViewModelClosed;
            }
        }

        private Task ViewModelClosed(object sender, ViewModelClosedEventArgs e)
        {
            Close();
            return Task.CompletedTask;
        }

        #region IView Members

        object IView.DataContext { get { return base.DataContext; } set { base.DataContext = value; } }
        object IView.Tag { get { return base.Tag; } set { base.Tag = value; } }
        /// <summary>
        /// Only a setter is provided here; reads of IsEnabled go through Window's own property.
        /// </summary>
        bool IView.IsEnabled { set { base.IsEnabled = value; } }

        #endregion
    }
}

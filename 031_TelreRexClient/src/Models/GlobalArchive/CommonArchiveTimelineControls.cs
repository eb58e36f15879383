/*
 * Keeps the timeline range of several player control view models in step. A model bound while
 * others are bound first copies the state of the first one bound. A TimelineRange change on any
 * bound model is then copied to all the others. A counter suppresses the notifications those
 * copies raise, so a copy does not echo back to the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Catel;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models.GlobalArchive
{
    public class CommonArchiveTimelineControls : NotifyObject
    {
        private readonly List<PlayerControlsViewModel> _models = new List<PlayerControlsViewModel>();
        /// <summary>
        /// Nonzero while a copy is being pushed to another model.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        public CommonArchiveTimelineControls()
        {
        }

        /// <summary>
        /// The token increments the counter when created and decrements it when disposed, using
        /// Interlocked for both steps.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new DisposableToken<object>(
                this,
                token =>
                    {
                        System.Threading.Interlocked.Increment(ref _ignorePropertyChangedCounter);
                    },
                token =>
                    {
                        System.Threading.Interlocked.Decrement(ref _ignorePropertyChangedCounter);
                    });
        }

        public void Bind(PlayerControlsViewModel viewModel)
        {
            var firstState = _models.FirstOrDefault();
            if (firstState != null)
            {
                viewModel.CopyState(firstState);
            }

            _models.Add(viewModel);

            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        public void Unbind(PlayerControlsViewModel viewModel)
        {
            viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            _models.Remove(viewModel);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // While copying, every notification is ignored, including ones for other properties
            // that the copy raises as a side effect.
            if (_ignorePropertyChangedCounter > 0)
            {
                return;
            }

            const string timeLine = nameof(PlayerControlsViewModel.TimelineRange);
            if (args.PropertyName == timeLine)
            {
                if (sender is PlayerControlsViewModel state)
                {
                    // Except leaves out the sender and yields each remaining model once, even if
                    // it was bound twice.
                    var list = _models.Except(Enumerable.Repeat(state, 1));
                    foreach (var model in list)
                    {
                        // Each target gets its own scope, so the counter drops back after each
                        // assignment.
                        using (CreateIgnorePropertyChangedMonitor())
                        {
                            model.TimelineRange = state.TimelineRange;
                        }
                    }
                }
            }         
        }
    }
}

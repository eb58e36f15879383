/*
 * Exposes a ManyServerConfigurations model, which the descriptor creates once during construction,
 * and offers three commands: save system configurations, save user configurations and restart all.
 * Each command passes a lambda to ExecuteCommand, which awaits the matching async method on the
 * current Model. Any exception becomes a snackbar message on MessageQueue instead of escaping. The
 * queue is created in the constructor and disposed when the view model closes.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;


namespace TelreRex.Configurator.ViewModels
{
    public class ManyServerConfigurationsViewModel : ViewModelBase
    {
        private readonly ManyServerConfigurationsDescriptor _descriptor;

        /// <summary>Gets or sets the value of the <see cref="Model" /> property. </summary>
        [Model (SupportIEditableObject = false)]
        public ManyServerConfigurations Model
        {
            get => GetValue<ManyServerConfigurations> (ModelProperty);
            private set => SetValue<ManyServerConfigurations> (ModelProperty, value, true);
        }

        /// <summary>Register the <see cref="Model" /> property so it is known in the class.</summary>
        public static readonly PropertyData ModelProperty =
            RegisterProperty<ManyServerConfigurationsViewModel, ManyServerConfigurations> (x => x.Model);

        public Command SaveSystemCfgCommand { get; }
    
        public Command SaveUserCfgCommand { get; }

        public Command RestartCommand { get; }

        public SnackbarMessageQueue MessageQueue { get; }

        public ManyServerConfigurationsViewModel (ManyServerConfigurationsDescriptor descriptor)
        {
            // A null descriptor throws here, before the queue or model exist.
            _descriptor = descriptor ?? throw new ArgumentNullException (nameof (descriptor));
            MessageQueue = new SnackbarMessageQueue ();
            // The setter is private, so in this class Model is assigned only here, from the
            // descriptor's Create result.
            Init ();

            SaveSystemCfgCommand = new Command
            (
                () =>
                ExecuteCommand
                (
                    s =>
                    s.SaveSystemConfigurationsAsync()
                )
            );

            SaveUserCfgCommand = new Command
            (
                () =>
                ExecuteCommand
                (
                    s =>
                    s.SaveUserConfigurationsAsync()
                )
            );

            RestartCommand = new Command
            (
                () =>
                ExecuteCommand
                (
                    s => 
                    s.RestartAllAsync()
                )
            );
        }

        private void Init ()
        {
            Model = _descriptor.Create();
        }

        /// <summary>
        /// async void means the command cannot await or observe completion, so this catch is the
        /// only handler for failures from the operation.
        /// </summary>
        private async void ExecuteCommand (Func<ManyServerConfigurations, Task> command)
        {
            try
            {
                // ConfigureAwait(false) lets the catch block continue off the calling context, so
                // Enqueue may run on a thread-pool thread.
                await command.Invoke (Model).ConfigureAwait (false);
            }
            catch (Exception e)
            {
                MessageQueue.Enqueue(Localization.SeverCommandExecutionError + ": " + e.Message);
            }
        }

        protected override Task CloseAsync ()
        {
            // Releases the queue created in the constructor before the base close logic runs.
            MessageQueue.Dispose ();
            return base.CloseAsync ();
        }
    }
}

/*
 * Turns exceptions into logged handling and makes unhandled AppDomain exceptions end the
 * application. Initialize, reached through the explicit IExceptionWatcher members, registers
 * HandleException with the Catel exception service and subscribes to AppDomain.UnhandledException.
 * HandleException does nothing here and is virtual so subclasses can act on exceptions.
 */
using Catel.ExceptionHandling;
using Catel.Logging;
using System;

namespace TelreRex.Configurator.SDK.Services
{
	/// <summary>
	/// Service to receive app-domain exceptions.
	/// </summary>
	public class ExceptionWatcher : IExceptionWatcher
	{
		/// <summary>
		/// Log of this class.
		/// </summary>
		protected static readonly ILog Log = LogManager.GetCurrentClassLogger();
		protected IExceptionService ExceptionService { get; }
		protected IAppTerminator AppTerminator { get; }

		public ExceptionWatcher(IExceptionService exceptionService, IAppTerminator appTerminator)
		{
			AppTerminator = appTerminator ?? throw new ArgumentNullException(nameof(appTerminator));
			ExceptionService = exceptionService ?? throw new ArgumentNullException(nameof(exceptionService));
		}

		protected virtual void Initialize()
		{
			ExceptionService.Register<Exception>(HandleException);
			AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
		}

		/// <summary>
		/// Empty by default; override it to react to exceptions routed through the exception
		/// service.
		/// </summary>
		protected virtual void HandleException(Exception exception)
		{ }

		private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// Only an Exception object is logged and passed on, but the crash below happens for
			// any thrown object.
			if (e.ExceptionObject is Exception exception)
			{
				Log.Error(exception, "AppDomain.UnhandledException occurred. Application will be shutdown");
				ExceptionService!.HandleException(exception);
			}
			AppTerminator.Crash(AppExitCode.Error);
		}

		void IExceptionWatcher.Initialize()
		{
			Initialize();
		}

		void IExceptionWatcher.HandleException(Exception exception)
		{
			HandleException(exception);
		}

		void IExceptionWatcher.OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			OnAppDomainUnhandledException(sender, e);
		}
	}
}

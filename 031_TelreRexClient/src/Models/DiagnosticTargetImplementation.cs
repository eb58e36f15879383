/*
 * Merges the errors of all watched diagnostics into one list and passes it to the setErrors
 * callback. Watch wraps a diagnostic in a DisposableToken with two callbacks: one reports existing
 * errors and subscribes to ErrorsChanged, and the other unsubscribes, removes the token and
 * reports again. Every report rebuilds the distinct union of all watched diagnostics' errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Common;

namespace TelreRex.Client.Models;

public class DiagnosticTargetImplementation : IDiagnosticTarget
{
	private readonly Action<IReadOnlyList<IErrorDescriptor>> _setErrors;

	private readonly object _diagnosticObservationsSyncRoot = new();

	private readonly List<DisposableToken<IDiagnostic>> _diagnosticObservations = new();

	public DiagnosticTargetImplementation(Action<IReadOnlyList<IErrorDescriptor>> setErrors)
	{
		_setErrors = setErrors;
	}

	public IDisposable Watch(IDiagnostic diagnostic)
	{
		var diagnosticObservation = new DisposableToken<IDiagnostic>(
			diagnostic,
			token =>
			{

				if (diagnostic.Errors.Count > 0)
				{
					ProcessErrors(diagnostic, new DiagnosticArgs(diagnostic.Errors));
				}

				diagnostic.ErrorsChanged += ProcessErrors;
			},
			token =>
			{
				diagnostic.ErrorsChanged -= ProcessErrors;

				lock (_diagnosticObservationsSyncRoot)
				{
					_diagnosticObservations.Remove(token);
				}

				// With the token removed, the rebuilt list no longer holds this diagnostic's
				// errors, so they drop out of the output.
				if (diagnostic.Errors.Count > 0)
				{
					ProcessErrors(diagnostic, new DiagnosticArgs(diagnostic.Errors));
				}
			});

		lock (_diagnosticObservationsSyncRoot)
		{
			_diagnosticObservations.Add(diagnosticObservation);
		}

		return diagnosticObservation;
	}

	private void ProcessErrors(object sender, DiagnosticArgs args)
	{
		IErrorDescriptor[] errors;

		lock (_diagnosticObservationsSyncRoot)
		{
			// ErrorDescriptorComparer makes an error reported by two diagnostics appear only once.
			errors = _diagnosticObservations
				.SelectMany(token => token.Instance.Errors)
				.Distinct(ErrorDescriptorComparer.Instance)
				.ToArray();
		}

		// The callback runs outside the lock.
		_setErrors.Invoke(errors);
	}

	public void ClearErrorsSource()
	{
		lock (_diagnosticObservationsSyncRoot)
		{
			foreach (var token in _diagnosticObservations)
			{
				token.Instance.ErrorsChanged -= ProcessErrors;
			}

			_diagnosticObservations.Clear();
		}

		// An empty list tells the target that no errors remain.
		_setErrors.Invoke(Array.Empty<IErrorDescriptor>());
	}
}

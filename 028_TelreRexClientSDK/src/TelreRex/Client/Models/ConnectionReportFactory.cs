/*
 * Stateless factory shared through one static instance. Each method returns a new report object
 * whose type encodes the connection outcome. Only CreateSuccess gives IsSuccess true. Every other
 * method returns a FailureReport subclass. Of the types shown here, only the invalid-credential
 * and secondary-adapter reports mark their error as permanent. Callers can tell outcomes apart by
 * the two flags or by the runtime type.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class ConnectionReportFactory : IConnectionReportFactory
    {
        /// <summary>
        /// Built once during static initialization and exposed only through the interface type.
        /// </summary>
        public static IConnectionReportFactory Instance { get; } = new ConnectionReportFactory();

        /// <summary>
        /// Being private, this constructor keeps the static Instance as the only way to get the
        /// factory.
        /// </summary>
        private ConnectionReportFactory()
        {
        }

        #region Implementation of IConnectionReportFactory

        /// <summary>
        /// A new object is returned on each call, though its two flags never change.
        /// </summary>
        public IConnectionReport CreateSuccess()
        {
            return new SuccessReport();
        }

        public IConnectionReport CreateInvalidCredential()
        {
            return new InvalidCredentialReport();
        }

        public IConnectionReport CreateNotResponding()
        {
            return new NotRespondingReport();
        }

        public IConnectionReport CreateUnavailable()
        {
            return new UnavailableReport();
        }

        public IConnectionReport CreateConnectionLimit()
        {
            return new ConnectionLimitReport();
        }

        /// <summary>
        /// The returned report has IsErrorPermanent true, so callers see this outcome as not worth
        /// retrying.
        /// </summary>
        public IConnectionReport ConnectedToSecondaryNetworkAdapter(string primaryIP)
        {
            return new ConnectedToSecondaryNetworkAdapterReport();
        }

        public IConnectionReport CreateUnknownError(Exception exception)
        {
            return new UnknownErrorReport();
        }

        public IConnectionReport CreateAuthError()
        {
            return new AuthErrorReport();
        }

        public IConnectionReport CreateEnterpriseError()
        {
            return new EnterpriseErrorReport();
        }

        #endregion
    }
}

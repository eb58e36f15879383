/*
 * Turns pipeline failure exceptions into short readable descriptions, either by exception type or
 * by error codes found in the message text, and maps some of those descriptions to StatusCause
 * values. The code tables and the exception type table are built once in static fields, and both
 * GetExceptionDescription overloads read them.
 */
using TelreRex.Analytics.Core.Exceptions;
using TelreRex.Analytics.Core.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Helpers
{
    public static class PipelineFailedDescriptions
    {
        private static readonly string DongleNotFound = "dongle not found";
        private static readonly string LicenseNotFound = "license not found";

        private static readonly string PlateCoreInternalError = "PlateCore internal error!";
        private static readonly string PlateCoreLicenseBusy = "PlateCore license busy!";

        /// <summary>
        /// Keys are the short base texts. The PlateCore internal-error and license-busy
        /// descriptions equal their keys exactly, while prefixed ones such as "IntLab dongle not
        /// found!" only contain a key.
        /// </summary>
        public static readonly Dictionary<string, StatusCause> DescriptionToStatusDictionary = new Dictionary<string, StatusCause>
        {
            [DongleNotFound] = StatusCause.MissingKey,
            [LicenseNotFound] = StatusCause.MissingLicense,
            [PlateCoreInternalError] = StatusCause.PlateCoreInternalServiceError,
            [PlateCoreLicenseBusy] = StatusCause.PlateCoreLicenseBusy
        };

        private static readonly Dictionary<string, string> IntLabErrorDescriptions = new Dictionary<string, string>
        {
            ["ire_rc_token_not_found"] = $"IntLab {DongleNotFound}!"
        };

        private static readonly Dictionary<string, string> PlateCoreDescriptions = new Dictionary<string, string>
        {
            ["PLATECORE_ERR_INVALID_ARG"] = PlateCoreInternalError,
            ["PLATECORE_ERR_INDEX_OUT_RANGE"] = PlateCoreInternalError,
            ["PLATECORE_ERR_NO_MEMORY"] = PlateCoreInternalError,
            ["PLATECORE_ERR_INTERNAL"] = PlateCoreInternalError,
            ["PLATECORE_ERR_INTERNAL_SERVER"] = PlateCoreInternalError,
            ["PLATECORE_ERR_NOT_FOUND"] = PlateCoreInternalError,
            ["PLATECORE_ERR_LICENSE_HARDWARE_MISMATCH"] = PlateCoreInternalError,
            ["PLATECORE_ERR_NOT_FOUND_LICENSE"] = $"PlateCore {LicenseNotFound}!",
            ["PLATECORE_ERR_LICENSE_BUSY"] = PlateCoreLicenseBusy
        };

        /// <summary>
        /// Merges both code tables. ToDictionary throws during type initialisation if the two
        /// tables ever share a key.
        /// </summary>
        private static readonly Dictionary<string, string> AllDescriptions = IntLabErrorDescriptions.Concat(PlateCoreDescriptions)
            .ToDictionary(x => x.Key, x => x.Value);

        private static readonly Dictionary<System.Type, string> ExceptionsDescriptions = new ()
        {
            [typeof(NotEnoughIndexLicensesException)] = $"3DiVi {LicenseNotFound}!",
            [typeof(NotEnoughLicensesException)] = $"{LicenseNotFound}!",
        };
        
        /// <summary>
        /// Scans the codes in dictionary enumeration order and returns the description of the first
        /// code found anywhere in the task's exception message. With no exception it returns
        /// "Unknown error".
        /// </summary>
        public static string GetExceptionDescription(Task completionTask)
        {
            foreach (var kvp in AllDescriptions)
            {
                if (completionTask.Exception != null && completionTask.Exception.Message.Contains(kvp.Key))
                    return kvp.Value;
            }
            return completionTask.Exception?.Message ?? "Unknown error";
        }
        
        /// <summary>
        /// An exact type match comes first, so a subclass of a listed exception is not matched by
        /// type. Next comes the same message scan, and otherwise the raw message is returned.
        /// </summary>
        public static string GetExceptionDescription(System.Exception ex)
        {
            if (ExceptionsDescriptions.TryGetValue(ex.GetType(), out var s))
                return s;

            foreach (var kvp in AllDescriptions)
            {
                if (ex.Message.Contains(kvp.Key))
                    return kvp.Value;
            }

            return ex.Message;
        }
    }
}

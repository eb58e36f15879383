/*
 * Lists error kinds for the Http namespace. Members take implicit values from 0 in order, so
 * UnknownException is the default, and inserting a member renumbers every later one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace TelreRex.Analytics.SDK.Http
{
    public enum ExceptionEnum
    {
        UnknownException,
        PersonAlreadyExist,
        InvalidPhoto,
        ManyFaces, 
        CarInParking, 
        ReportLicenseMiss,
        ExistConditions,
        SessionIsRunning,
        KafkaSettingsError,
        LicenseSettingsError, 
        NotEnoughIndexLicenses
    }
}

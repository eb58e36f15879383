/*
 * Exception type with a parameterless constructor and one that takes a message.
 */
namespace TelreRex.Analytics.Core; 

public class MissingReportLicenseException:Exception {
    public MissingReportLicenseException() {
    }
    public MissingReportLicenseException(string message):base(message){
    }
}

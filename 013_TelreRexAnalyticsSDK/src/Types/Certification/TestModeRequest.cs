 /*
  * Wraps a nullable enable flag that Newtonsoft.Json serializes as "is_enabled"; the constructor
  * always sets a non-null value.
  */
 namespace TelreRex.Analytics.SDK.Types.Certification {
     #region Types
     
     /// <summary>
     /// Object for updating test mode
     /// </summary>
     public class TestModeRequest
     {
         [Newtonsoft.Json.JsonProperty("is_enabled")]
         public bool? IsEnabled { get; set; }

         public TestModeRequest(bool isEnabled) => IsEnabled = isEnabled;
     }

     #endregion
 }

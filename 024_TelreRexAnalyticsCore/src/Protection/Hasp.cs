using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Protection
{
    #region hasp.h

    /// <summary>
    /// P/Invoke declarations for the HASP runtime. Every import below binds to DllName, so that
    /// library must be loadable when any of them is first called.
    /// </summary>
    public class Hasp
    {
        /// <summary>
        /// Changing this name changes the library that all the imports load.
        /// </summary>
        public const string DllName = "hasp_windows_90082.dll";
        public Hasp() { }
        public class hasp_feature_ids
        {
            /* hasp_feature_t constants */
            /* o HASP_PROGNUM_FEATURETYPE - feature is actually a prognum */
            /* o HASP_PROGNUM_MASK - only these bits are an actual prognum */
            /* o HASP_*_FLAG - reserved for internal use */
            public const uint HASP_FEATURETYPE_MASK = 0xFFFF0000;
            /// <summary>
            /// Same value as HASP_FEATURETYPE_MASK. A feature id with all upper 16 bits set is a
            /// program number, kept in the low 8 bits.
            /// </summary>
            public const uint HASP_PROGNUM_FEATURETYPE = 0xFFFF0000;
            public const uint HASP_PROGNUM_MASK = 0x000000FF;
            /// <summary>
            /// The option flags below all fall inside this mask, bits 8 to 15. For example, 0x8000
            /// | 0x4000 = 0xC000 still fits.
            /// </summary>
            public const uint HASP_PROGNUM_OPT_MASK = 0x0000FF00;
            public const uint HASP_PROGNUM_OPT_NO_LOCAL = 0x00008000;
            public const uint HASP_PROGNUM_OPT_NO_REMOTE = 0x00004000;
            public const uint HASP_PROGNUM_OPT_PROCESS = 0x00002000;
            public const uint HASP_PROGNUM_OPT_CLASSIC = 0x00001000;
            public const uint HASP_PROGNUM_OPT_TS = 0x00000800;
            /// <summary>
            /// Feature 0 is the default. Its program-number form is the type bits alone,
            /// 0xFFFF0000.
            /// </summary>
            public const uint HASP_DEFAULT_FID = 0x00000000;
            public const uint HASP_PROGNUM_DEFAULT_FID = 0xFFFF0000;
        }

        public class hasp_file_ids
        {
            /// <summary>
            /// Reserved file ids at the top of the ushort range. They are passed as fileid to
            /// hasp_read, hasp_write and hasp_get_size, which take uint.
            /// </summary>
            public const ushort HASP_FILEID_MAIN = 0xffF0;
            public const ushort HASP_FILEID_LICENSE = 0xfff2;
            public const ushort HASP_FILEID_RW = 0xfff4;
            public const ushort HASP_FILEID_RO = 0xfff5;
        }

        //===========================================================================//
        //== Typedefs ==============================================================//
        //===========================================================================//
        public class hasp_typedefs
        {
            /// <summary>
            /// Format templates for hasp_get_info and hasp_get_sessioninfo that choose which XML is
            /// returned.
            /// </summary>
            public const string HASP_UPDATEINFO = "<haspformat format=\"updateinfo\"/>";
            public const string HASP_FASTUPDATEINFO = "<haspformat format=\"fastupdateinfo\"/>";
            public const string HASP_SESSIONINFO = "<haspformat format=\"sessioninfo\"/>";
            public const string HASP_KEYINFO = "<haspformat format=\"keyinfo\"/>";
            /// <summary>
            /// Recipient template asking for the license manager's id, time, hostname, version and
            /// host fingerprint.
            /// </summary>
            public const string HASP_RECIPIENT =
                "<haspformat root=\"location\">" +
                "  <license_manager>" +
                "    <attribute name=\"id\" />" +
                "    <attribute name=\"time\" />" +
                "    <element name=\"hostname\" />" +
                "    <element name=\"version\" />" +
                "    <element name=\"host_fingerprint\" />" +
                "  </license_manager>" +
                "</haspformat>";

            /// <summary>
            /// Handle value 0 never refers to a session.
            /// </summary>
            public const uint HASP_INVALID_HANDLE_VALUE = 0;
            /// <summary>
            /// Minimum buffer lengths for the encrypt and decrypt calls: 16 bytes, or 8 for the
            /// legacy pair.
            /// </summary>
            public const uint HASP_MIN_BLOCK_SIZE = 16;
            public const uint HASP_MIN_BLOCK_SIZE_LEGACY = 8;

        }

        //===========================================================================//
        //== Basic API #1 - (disconnected, license access) =========================//
        //===========================================================================//
        public class hasp_basic
        {
            /// <summary>
            /// Opens a session on feature_id. The handle returned through ref is what the other
            /// calls and hasp_logout take.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_login(
            uint feature_id,
            string vendor_code,
            ref uint handle);

            /// <summary>
            /// Same as hasp_login, but limited to keys matching the XML scope.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_login_scope(
            uint feature_id,
            string scope,
            string vendor_code,
            ref uint handle);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_logout(
            uint handle);

            /// <summary>
            /// The buffer is transformed in place. SizeParamIndex 2 makes length the element count,
            /// so length must not exceed buffer.Length.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_encrypt(
            uint handle,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer,
            uint length);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_decrypt(
            uint handle,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer,
            uint length);

            /// <summary>
            /// Reads length bytes starting at offset in fileid into buffer. SizeParamIndex 3 ties
            /// the copy to length.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_read(
            uint handle,
            uint fileid,
            uint offset,
            uint length,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)] byte[] buffer);

            /// <summary>
            /// Writes length bytes from buffer into fileid at offset.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_write(
            uint handle,
            uint fileid,
            uint offset,
            uint length,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 3)] byte[] buffer);

            /// <summary>
            /// The file size in bytes comes back through size.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_get_size(
            uint handle,
            uint fileid,
            ref uint size);

            /// <summary>
            /// time receives the key's clock value, which hasp_hasptime_to_datetime converts.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_get_rtc(
            uint handle,
            ref ulong time);
        }

        //===========================================================================//
        //== Classic API - ==========================================================//
        //===========================================================================//
        public class hasp_classic
        {
            /// <summary>
            /// Legacy counterparts of encrypt and decrypt, bound by the legacy minimum block size.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_legacy_encrypt(
            uint handle,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer,
            uint length);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_legacy_decrypt(
            uint handle,
            [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer,
            uint length);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_legacy_set_rtc(
            uint handle,
            ulong new_time);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_legacy_set_idletime(
            uint handle,
            ushort idle_time);
        }

        //===========================================================================//
        //== Extended API #2 - (connected, installation and update) ================//
        //===========================================================================//
        public class hasp_extended
        {
            /// <summary>
            /// Needs no login: scope selects the keys and format selects the XML content.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_get_info(
            string scope,
            string format,
            string vendor_code,
            ref string info);

            /// <summary>
            /// Needs a logged-in handle. format is typically one of the hasp_typedefs templates.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_get_sessioninfo(
            uint handle,
            string format,
            ref string info);

            [DllImport(DllName)]
            public static extern void hasp_free(
            string info);

            /// <summary>
            /// Applies update data to a key. Any acknowledgement comes back through ack_data.
            /// </summary>
            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_update(
            string update_data,
            ref string ack_data);

            [DllImport(DllName)]
            public static extern hasp_error_codes hasp_detach(
            string detach_action,
            string scope,
            string vc,
            string recipient,
            ref string info);
        }

        //===========================================================================//
        //== Utility API ===========================================================//
        //===========================================================================//
        public class hasp_util
        {
            /// <summary>
            /// Only the utility imports state StdCall. The rest use the DllImport default, which is
            /// also StdCall on Windows.
            /// </summary>
            [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
            public static extern hasp_error_codes hasp_get_version(
            ref uint major_version,
            ref uint minor_version,
            ref uint build_server,
            ref uint build_number,
            string vendor_code);

            /// <summary>
            /// Converts calendar fields to the key's time format and returns it through time.
            /// </summary>
            [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
            public static extern hasp_error_codes hasp_datetime_to_hasptime(
            uint day,
            uint month,
            uint year,
            uint hour,
            uint minute,
            uint second,
            ref ulong time);

            [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
            public static extern hasp_error_codes hasp_hasptime_to_datetime(
            ulong time,
            ref uint day,
            ref uint month,
            ref uint year,
            ref uint hour,
            ref uint minute,
            ref uint second);
        }

        /// <summary>
        /// Status returned by every call above. HASP_STATUS_OK is the only success value.
        /// </summary>
        public enum hasp_error_codes
        {
            /*
            * Global status codes
            */
            HASP_STATUS_OK = 0,         // ok
            HASP_MEM_RANGE = 1,         // memory range error
            HASP_INV_PROGNUM_OPT = 2,
            HASP_INSUF_MEM = 3,         // insufficient memory
            HASP_TMOF = 4,              // too many open files
            HASP_ACCESS_DENIED = 5,     // got no license for this function
            HASP_INCOMPAT_FEATURE = 6,
            HASP_HASP_NOT_FOUND = 7,    // hasp is not attached
            /// <summary>
            /// Shares value 7 with HASP_HASP_NOT_FOUND, so a switch can use only one of the two
            /// names, and ToString may print either.
            /// </summary>
            HASP_CONTAINER_NOT_FOUND = 7,    // hasp is not attached
            HASP_TOO_SHORT = 8,
            HASP_INV_HND = 9,           // invalid handle
            HASP_INV_FILEID = 10,       // invalid file id
            HASP_OLD_DRIVER = 11,       // driver version is too old
            HASP_NO_TIME = 12,          // there is no internal time
            HASP_SYS_ERR = 13,          // system error
            HASP_NO_DRIVER = 14,        // there is no driver
            HASP_INV_FORMAT = 15,       // invalid file format
            HASP_REQ_NOT_SUPP = 16,     // request is not supported
            HASP_INV_UPDATE_OBJ = 17,   // invalid legacy update or acknowledge object
            HASP_KEYID_NOT_FOUND = 18,  // key id not found
            HASP_INV_UPDATE_DATA = 19,  // invalid c2v or v2c
            HASP_INV_UPDATE_NOTSUPP = 20, // legacy update to hasp3 and vice versa is not supported
            HASP_INV_UPDATE_CNTR = 21,  // update counter invalid or update to old
            HASP_INV_VCODE = 22,        // license manager can't find vendor code
            HASP_ENC_NOT_SUPP = 23,     // algorithm is not supported
            HASP_INV_TIME = 24,         // invalid time from user or from internal clock
            HASP_NO_BATTERY_POWER = 25, // battery power low
            HASP_NO_ACK_SPACE = 26,     // there is no space for update info
            HASP_TS_DETECTED = 27,      // terminal server detected
            HASP_FEATURE_TYPE_NOT_IMPL = 28, // hasp_get_info does not understand --feature types
            HASP_UNKNOWN_ALG = 29,      // unknown crypto algorithm requested
            HASP_INV_SIG = 30,          // key, data or algorithm invalid
            HASP_FEATURE_NOT_FOUND = 31, // feature id not found
            HASP_NO_LOG = 32,           // logging is not turned on
            HASP_LOCAL_COMM_ERR = 33,   // communication error locally
            HASP_UNKNOWN_VCODE = 34,    // unknown vendor code
            HASP_INV_SPEC = 35,         // invalid format or scope in update/hasp_get_info
            HASP_INV_SCOPE = 36,        // hasp_get_info no new format used - problem of scope-creation
            HASP_TOO_MANY_KEYS = 37,
            HASP_TOO_MANY_USERS = 38,
            HASP_BROKEN_SESSION = 39,
            HASP_REMOTE_COMM_ERR = 40,
            HASP_FEATURE_EXPIRED = 41,  // expiration date/counter for features limited
            HASP_OLD_LM = 42,           // the license manager service is too old
            HASP_DEVICE_ERR = 43,       // device error during crypto operation
            HASP_UPDATE_BLOCKED = 44,
            HASP_TIME_ERR = 45,         // clock manipulation gets detected
            HASP_SCHAN_ERR = 46,        // secure channel could not be established, usual reason signature check failed
            HASP_STORAGE_CORRUPT = 47,  // storage integrity check failed, device memory could be physically damaged
            HASP_NO_VLIB = 48,          // vendor library is missing, so license update not possible
            HASP_INV_VLIB = 49,         // vendor library is invalid (wrong version, wrong sig)
            HASP_SCOPE_RESULTS_EMPTY = 50,  // no master keys exists
            HASP_VM_DETECTED = 51,
            HASP_HARDWARE_MODIFIED = 52,  // hardware was modified on keys with legacy api
            HASP_USER_DENIED = 53,        // user is not permitted to access given scope
            HASP_UPDATE_TOO_OLD = 54,     // update version is smaller than key's
            HASP_UPDATE_TOO_NEW = 55,     // update version is greater as support key's version
            HASP_OLD_VLIB = 56,           // vendor library is outdated - not all dependencies could be updated
            HASP_UPLOAD_ERROR = 57,       // upload of the document failed
            HASP_INV_RECIPIENT = 58,
            HASP_INV_DETACH_ACTION = 59,  // given detach action is invalid
            HASP_TOO_MANY_PRODUCTS = 60,  // adding new product would exceed max products supported by key
            HASP_INV_PRODUCT = 61,        // invalid product specification
            HASP_UNKNOWN_RECIPIENT = 62,  // detach key rejects given recipient
            HASP_INV_DURATION = 63,       // invalid duration specification
            HASP_CLONE_DETECTED = 64,     // device tempering detected

            HASP_NO_API_DYLIB = 400,    // haspapi library is not found (*nix only)
            HASP_INV_API_DYLIB = 401,   // haspapi library is invalid version (*nix only)
            /*
            * Helper Libraries
            */
            HASP_INVALID_PARAMETER = 501,
            HASP_INVALID_OBJECT = 500,
            HASP_ALREADY_LOGGED_IN = 502,
            HASP_ALREADY_LOGGED_OUT = 503,

            HASP_OPERATION_FAILED = 525,

            HASP_NO_EXTBLOCK = 600,     // there is no extblock was able to open

            HASP_INV_PORT_TYPE = 650,
            HASP_INV_PORT = 651,
            /*
            * hasp Status Codes
            * ------------------
            * All errors < HASP_FIRST_HASP_ACT leads to disabled functions
            * All errors = HASP_FIRST_HASP_ACT is the base for driver internal error codes => unspecified error status
            * All errors > HASP_FIRST_HASP_ACT returns firmware error system packed to binary error states
            */
            HASP_NOT_IMPL = 698,

            HASP_INT_ERR = 699,         // internal error

            /// <summary>
            /// Range boundaries rather than results a call returns. Compare against them with &lt;
            /// or &gt;=, not equality.
            /// </summary>
            HASP_FIRST_HELPER = 2001,
            HASP_FIRST_HASP_ACT = 3001,
            HASP_NEXT_FREE_VALUES = 5001
        }
    }
    #endregion
}

/*
 * Names the numeric status codes of the licensing library as members of a 16-bit enum, and each
 * library member carries its message text in a DisplayValue attribute. Library codes run without
 * gaps from 0 down to -184, and two of those numbers each have two names. The members from 1 to 5
 * are API-level codes placed above zero. Values of this type reach callers through the status
 * out-parameter of ILicense.GetStatus, and through the Status property and the CheckOutAllLicenses
 * out-parameters of the license manager interfaces.
 */
using EVRALIX.Enums;
using System;
using System.Linq;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// Error numbers. NOTE: The negitive values reported by the FLEX_ERROR enum is
    /// ACTUALLY reported as postive, but the we want to test against the 
    /// correct API error numbers. (i.e. FLEX_ERROR.StatusCheckFailed (2) is
    /// really API code (-2).
    /// </summary>
    public enum FLEX_ERROR : short
    {
        /*GENERIC.C DEFINITIONS*/
        [DisplayValue("The was no error.")]
        LM_NOERROR = 0,
        /// <summary>
        /// Library failure codes are all negative and LM_NOERROR is 0. A test of value &lt;
        /// LM_NOERROR therefore separates a library failure from success and from the positive API
        /// codes at the end. default(FLEX_ERROR), which is the value of an unassigned field or
        /// array slot, reads as LM_NOERROR.
        /// </summary>
        [DisplayValue("Can't find license file")]
        LM_NOCONFFILE = -1,
        /// <summary>
        /// The backing type is short, so every value here fits, from -184 up to 5. Casting an int
        /// outside -32768..32767 to FLEX_ERROR in unchecked code keeps only its low 16 bits.
        /// </summary>
        [DisplayValue("License file corrupted")]
        LM_BADFILE = -2,
        /// <summary>
        /// Members step down by one from 0, so up to -116 the N-th member after LM_NOERROR has the
        /// value -N. For example, LM_NOSERVER is third and equals -3.
        /// </summary>
        [DisplayValue("Cannot connect to a license server")]
        LM_NOSERVER = -3,
        [DisplayValue("Maximum number of users reached")]
        LM_MAXUSERS = -4,
        [DisplayValue("No such feature exists")]
        LM_NOFEATURE = -5,
        /// <summary>
        /// The enum is not marked [Flags], so codes are whole values and must not be combined or
        /// masked. OR-ing -3 and -6, for instance, yields -1, which would read as LM_NOCONFFILE.
        /// </summary>
        [DisplayValue("No TCP/IP service \"FLEXlm\"")]
        LM_NOSERVICE = -6,
        [DisplayValue("No socket to talk to server on")]
        LM_NOSOCKET = -7,
        [DisplayValue("Bad encryption code")]
        LM_BADCODE = -8,
        [DisplayValue("Hostid doesn't match license")]
        LM_NOTTHISHOST = -9,
        [DisplayValue("Software Expired")]
        LM_LONGGONE = -10,
        [DisplayValue("Bad date in license file")]
        LM_BADDATE = -11,
        /// <summary>
        /// A raw int code converts with an explicit cast, so (FLEX_ERROR)(-12) yields LM_BADCOMM.
        /// The reverse cast (int)LM_BADCOMM sign-extends the short back to -12.
        /// </summary>
        [DisplayValue("Bad return from server")]
        LM_BADCOMM = -12,
        [DisplayValue("No servers specified in license file")]
        LM_NO_SERVER_IN_FILE = -13,
        [DisplayValue("Bad SERVER hostname in license file")]
        LM_BADHOST = -14,
        [DisplayValue("Cannot connect to server")]
        LM_CANTCONNECT = -15,
        [DisplayValue("Cannot read from server")]
        LM_CANTREAD = -16,
        [DisplayValue("Cannot write to server")]
        LM_CANTWRITE = -17,
        [DisplayValue("Server does not support this feature")]
        LM_NOSERVSUPP = -18,
        [DisplayValue("Error in select system call")]
        LM_SELECTERR = -19,
        [DisplayValue("Application server \"busy\" (connecting)")]
        LM_SERVBUSY = -20,
        /// <summary>
        /// ToString on a named value returns the member name, such as LM_OLDVER, not the attribute
        /// text. A value with no member, such as -185, prints as -185, and Enum.IsDefined reports
        /// false for it.
        /// </summary>
        [DisplayValue("Config file doesn't support this version")]
        LM_OLDVER = -21,
        [DisplayValue("Feature checkin failed at daemon end")]
        LM_CHECKINBAD = -22,
        [DisplayValue("Server busy/new server connecting")]
        LM_BUSYNEWSERV = -23,
        [DisplayValue("Users already in queue for this feature")]
        LM_USERSQUEUED = -24,
        [DisplayValue("Version not supported at server end")]
        LM_SERVLONGGONE = -25,
        [DisplayValue("Request for more licenses than supported")]
        LM_TOOMANY = -26,
        [DisplayValue("Cannot read /dev/kmem")]
        LM_CANTREADKMEM = -27,
        [DisplayValue("Cannot read /vmunix")]
        LM_CANTREADVMUNIX = -28,
        [DisplayValue("Cannot find ethernet device")]
        LM_CANTFINDETHER = -29,
        /// <summary>
        /// Enum.Parse accepts either a member name such as LM_NOREADLIC or its numeric string -30,
        /// and returns the same value for both.
        /// </summary>
        [DisplayValue("Cannot read license file")]
        LM_NOREADLIC = -30,
        [DisplayValue("Start date for feature not reached")]
        LM_TOOEARLY = -31,
        [DisplayValue("No such attr for lm_set_attr/ls_get_attr")]
        LM_NOSUCHATTR = -32,
        [DisplayValue("Bad encryption handshake with server")]
        LM_BADHANDSHAKE = -33,
        [DisplayValue("Clock difference too large between client/server")]
        LM_CLOCKBAD = -34,
        [DisplayValue("We are in the queue for this feature")]
        LM_FEATQUEUE = -35,
        [DisplayValue("Feature database corrupted in daemon")]
        LM_FEATCORRUPT = -36,
        [DisplayValue("dup_select mismatch for this feature")]
        LM_BADFEATPARAM = -37,
        [DisplayValue("User/host on EXCLUDE list for feature")]
        LM_FEATEXCLUDE = -38,
        [DisplayValue("User/host not in INCLUDE list for feature")]
        LM_FEATNOTINCLUDE = -39,
        [DisplayValue("Cannot allocate dynamic memory")]
        LM_CANTMALLOC = -40,
        [DisplayValue("Feature never checked out (lm_status())")]
        LM_NEVERCHECKOUT = -41,
        [DisplayValue("Invalid parameter")]
        LM_BADPARAM = -42,
        /// <summary>
        /// Key-data problems sit at -43, -44 and -50 rather than in one block, so a test for them
        /// must list each value instead of using a range.
        /// </summary>
        [DisplayValue("No FLEXlm key data")]
        LM_NOKEYDATA = -43,
        [DisplayValue("Invalid FLEXlm key data")]
        LM_BADKEYDATA = -44,
        [DisplayValue("FLEXlm function not available")]
        LM_FUNCNOTAVAIL = -45,
        [DisplayValue("FLEXlm software is demonstration version")]
        LM_DEMOKIT = -46,
        [DisplayValue("Clock check not available in daemon")]
        LM_NOCLOCKCHECK = -47,
        [DisplayValue("FLEXlm platform not enabled")]
        LM_BADPLATFORM = -48,
        [DisplayValue("Date too late for binary format")]
        LM_DATE_TOOBIG = -49,
        [DisplayValue("FLEXlm key data has expired")]
        LM_EXPIREDKEYS = -50,
        [DisplayValue("FLEXlm not initialized")]
        LM_NOFLEXLMINIT = -51,
        [DisplayValue("Server did not respond to message")]
        LM_NOSERVRESP = -52,
        [DisplayValue("Request rejected by vendor-defined filter")]
        LM_CHECKOUTFILTERED = -53,
        [DisplayValue("No FEATURESET line present in license file")]
        LM_NOFEATSET = -54,
        [DisplayValue("Incorrect FEATURESET line in license file")]
        LM_BADFEATSET = -55,
        [DisplayValue("Cannot compute FEATURESET line")]
        LM_CANTCOMPUTEFEATSET = -56,
        /// <summary>
        /// Socket and network failures are scattered across -3, -7, -15 to -17, -57, -58, -62 and
        /// -141, so grouping them needs an explicit set of values.
        /// </summary>
        [DisplayValue("socket() call failed")]
        LM_SOCKETFAIL = -57,
        [DisplayValue("setsockopt() failed")]
        LM_SETSOCKFAIL = -58,
        [DisplayValue("message checksum failure")]
        LM_BADCHECKSUM = -59,
        [DisplayValue("server message checksum failure")]
        LM_SERVBADCHECKSUM = -60,
        [DisplayValue("Cannot read license file from server")]
        LM_SERVNOREADLIC = -61,
        [DisplayValue("Network software (tcp/ip) not available")]
        LM_NONETWORK = -62,
        [DisplayValue("Not a license administrator")]
        LM_NOTLICADMIN = -63,
        [DisplayValue("lmremove request too soon")]
        LM_REMOVETOOSOON = -64,
        [DisplayValue("Bad VENDORCODE struct passed to lm_init()")]
        LM_BADVENDORDATA = -65,
        [DisplayValue("FLEXlm include file/library mismatch")]
        LM_LIBRARYMISMATCH = -66,
        /// <summary>
        /// Borrow-related codes are spread from -67 to -128 with gaps between them, for example
        /// -67, -68, -70, -102 and -117. No single range comparison covers only borrowing failures.
        /// </summary>
        [DisplayValue("No licenses to borrow")]
        LM_NONETOBORROW = -67,
        [DisplayValue("License BORROW support not enabled")]
        LM_NOBORROWSUPP = -68,
        [DisplayValue("FLOAT_OK can't run standalone on SERVER")]
        LM_NOTONSERVER = -69,
        [DisplayValue("Meter already being updated for another counter")]
        LM_BORROWLOCKED = -70,
        [DisplayValue("Invalid TZ environment variable")]
        LM_BAD_TZ = -71,
        [DisplayValue("\"Old - style\" vendor keys (3-word)")]
        LM_OLDVENDORDATA = -72,
        [DisplayValue("Local checkout filter requested request")]
        LM_LOCALFILTER = -73,
        [DisplayValue("")]
        LM_ENDPATH = -74,
        [DisplayValue("VMS SYS$SETIMR call failed")]
        LM_VMS_SETIMR_FAILED = -75,
        [DisplayValue("Internal FLEXlm error -- Please report")]
        LM_INTERNAL_ERROR = -76,
        [DisplayValue("Version number must be string of dec float")]
        LM_BAD_VERSION = -77,
        [DisplayValue("FLEXadmin API functions not available")]
        LM_NOADMINAPI = -78,
        /// <summary>
        /// The message text for -79, -80 and -81 embeds the code itself, so each of these three
        /// displays the same number that its member holds.
        /// </summary>
        [DisplayValue("FLEXlm internal error = -79")]
        LM_NOFILEOPS = -79,
        [DisplayValue("FLEXlm internal error = -80")]
        LM_NODATAFILE = -80,
        [DisplayValue("FLEXlm internal error = -81")]
        LM_NOFILEVSEND = -81,
        [DisplayValue("Invalid PACKAGE line in license file")]
        LM_BADPKG = -82,
        [DisplayValue("Server FLEXlm version older than client's")]
        LM_SERVOLDVER = -83,
        [DisplayValue("Incorrect number of USERS/HOSTS INCLUDED in options file -- see server log")]
        LM_USER_BASED = -84,
        [DisplayValue("Server doesn't support this request")]
        LM_NOSERVCAP = -85,
        [DisplayValue("This license object already in use (Java only)")]
        LM_OBJECTUSED = -86,
        [DisplayValue("Checkout exceeds MAX specified in options file")]
        LM_MAXLIMIT = -87,
        [DisplayValue("System clock has been set back")]
        LM_BADSYSDATE = -88,
        [DisplayValue("This platform not authorized by license")]
        LM_PLATNOTLIC = -89,
        [DisplayValue("Future license file format or misspelling in license file")]
        LM_FUTURE_FILE = -90,
        [DisplayValue("ENCRYPTION_SEEDs are non - unique")]
        LM_DEFAULT_SEEDS = -91,
        [DisplayValue("Server removed during reread, or server hostid mismatch with license")]
        LM_SERVER_REMOVED = -92,
        [DisplayValue("This feature is available in a different license pool")]
        LM_POOL = -93,
        [DisplayValue("Attempt to generate license with incompatible attributes")]
        LM_LGEN_VER = -94,
        [DisplayValue("Network connect to THIS_HOST failed")]
        LM_NOT_THIS_HOST = -95,
        [DisplayValue("Server node is down or not responding")]
        LM_HOSTDOWN = -96,
        [DisplayValue("The desired vendor daemon is down")]
        LM_VENDOR_DOWN = -97,
        [DisplayValue("The FEATURE line can't be converted to decimal format")]
        LM_CANT_DECIMAL = -98,
        [DisplayValue("The decimal format license is typed incorrectly")]
        LM_BADDECFILE = -99,
        [DisplayValue("Cannot remove a lingering license")]
        LM_REMOVE_LINGER = -100,
        [DisplayValue("All licenses are reserved for others")]
        LM_RESVFOROTHERS = -101,
        [DisplayValue("A FLEXid borrow error occurred")]
        LM_BORROW_ERROR = -102,
        [DisplayValue("Terminal Server remote client not allowed")]
        LM_TSOK_ERR = -103,
        [DisplayValue("Cannot borrow that long")]
        LM_BORROW_TOOLONG = -104,
        [DisplayValue("Feature already returned to server")]
        LM_UNBORROWED_ALREADY = -105,
        [DisplayValue("License server out of network connections")]
        LM_SERVER_MAXED_OUT = -106,
        [DisplayValue("Can't borrow a PACKAGE component")]
        LM_NOBORROWCOMP = -107,
        [DisplayValue("Licenses all borrowed or meter empty")]
        LM_BORROW_METEREMPTY = -108,
        [DisplayValue("No Borrow Meter Found")]
        LM_NOBORROWMETER = -109,
        [DisplayValue("Dongle not attached, or can't read dongle")]
        LM_NODONGLE = -110,
        [DisplayValue("lmgr.res, Windows Resource file, not linked")]
        LM_NORESLINK = -111,
        [DisplayValue("Missing Dongle Driver")]
        LM_NODONGLEDRIVER = -112,
        [DisplayValue("2 FLEXlock checkouts attempted")]
        LM_FLEXLOCK2CKOUT = -113,
        [DisplayValue("SIGN= -attribute required, but missing from license")]
        LM_SIGN_REQ = -114,
        [DisplayValue("Error in Public Key package")]
        LM_PUBKEY_ERR = -115,
        /// <summary>
        /// LM_NOTRLSUPPORT and the next member both equal -116. They compare equal, cannot both
        /// appear as case labels in one switch, and ToString or Enum.GetName on -116 may return
        /// either name, since .NET does not specify which of several same-valued names is chosen.
        /// </summary>
        [DisplayValue("TRL not supported for this platform")]
        LM_NOTRLSUPPORT = -116,
        [DisplayValue("CRO not supported for this platform")]
        LM_NOCROSUPPORT = -116,
        /// <summary>
        /// Values resume one step below the shared -116, so -117 follows it and leaves no gap in
        /// the range.
        /// </summary>
        [DisplayValue("BORROW failed")]
        LM_BORROW_LINGER_ERR = -117,
        [DisplayValue("BORROW period has expired")]
        LM_BORROW_EXPIRED = -118,
        [DisplayValue("lmdown and lmreread must be run on license server node")]
        LM_MUST_BE_LOCAL = -119,
        [DisplayValue("Cannot lmdown the server when licenses are borrowed")]
        LM_BORROW_DOWN = -120,
        [DisplayValue("FLOAT_OK license must have exactly one dongle hostid")]
        LM_FLOATOK_ONEHOSTID = -121,
        [DisplayValue("Unable to delete local borrow info")]
        LM_BORROW_DELETE_ERR = -122,
        [DisplayValue("Support for returning a borrowed license early is not enabled")]
        LM_BORROW_RETURN_EARLY_ERR = -123,
        [DisplayValue("Error returning borrowed license on server")]
        LM_BORROW_RETURN_SERVER_ERR = -124,
        [DisplayValue("Error when trying to just checkout a PACKAGE(BUNDLE)")]
        LM_CANT_CHECKOUT_JUST_PACKAGE = -125,
        [DisplayValue("Composite Hostid not initialized")]
        LM_COMPOSITEID_INIT_ERR = -126,
        [DisplayValue("An item needed for Composite Hostid missing or invalid")]
        LM_COMPOSITEID_ITEM_ERR = -127,
        [DisplayValue("Error, borrowed license doesn't match any known server license.")]
        LM_BORROW_MATCH_ERR = -128,
        [DisplayValue("A null pointer was detected. @ref FLEX_ERROR")]
        LM_NULLPOINTER = -129,
        [DisplayValue("A bad handle was used. @ref FLEX_ERROR")]
        LM_BADHANDLE = -130,
        [DisplayValue("An emptstring was detected. @ref FLEX_ERROR")]
        LM_EMPTYSTRING = -131,
        [DisplayValue("Tried to asscess memory that we shouldn't have. @ref FLEX_ERROR")]
        LM_BADMEMORYACCESS = -132,
        [DisplayValue("Operation is not supported yet. @ref FLEX_ERROR")]
        LM_NOTSUPPORTED = -133,
        [DisplayValue("The job handle was NULL. @ref FLEX_ERROR")]
        LM_NULLJOBHANDLE = -134,
        /// <summary>
        /// The event-log codes -135, -136 and -137 are consecutive, so -137 &lt;= v &lt;= -135
        /// picks out exactly these three.
        /// </summary>
        [DisplayValue("Error enabling event log")]
        LM_EVENTLOG_INIT_ERR = -135,
        [DisplayValue("Event logging is disabled")]
        LM_EVENTLOG_DISABLED = -136,
        [DisplayValue("Error writing to event log")]
        LM_EVENTLOG_WRITE_ERR = -137,
        [DisplayValue("Internal error. An invalid array index was used.")]
        LM_BADINDEX = -138,
        [DisplayValue("a timeout has occured")]
        LM_TIMEOUT = -139,
        [DisplayValue("A bad command was found in a message")]
        LM_BADCOMMAND = -140,
        [DisplayValue("Error writing to socket.  Peer has closed socket")]
        LM_SOCKET_BROKEN_PIPE = -141,
        [DisplayValue("Attempting to generate version specific license tied to a single hostid, which is composite.")]
        LM_INVALID_SIGNATURE = -142,
        [DisplayValue("Version specific signatures are not supported for uncounted licenses.")]
        LM_UNCOUNTED_NOT_SUPPORTED = -143,
        [DisplayValue("License template contains redundant signature specifiers.")]
        LM_REDUNDANT_SIGNATURES = -144,
        /// <summary>
        /// The ten signature codes from LM_BADCODE_V71_LK (-145) to LM_BADCODE_V84_SIGN2 (-154) are
        /// consecutive. A comparison such as v &lt;= LM_BADCODE_V71_LK &amp;&amp; v &gt;=
        /// LM_BADCODE_V84_SIGN2 selects just them, while LM_BADCODE (-8) and LM_BADAUTH (-156) lie
        /// outside that range.
        /// </summary>
        [DisplayValue("Bad V71_LK signature.")]
        LM_BADCODE_V71_LK = -145,
        [DisplayValue("Bad V71_SIGN signature")]
        LM_BADCODE_V71_SIGN = -146,
        [DisplayValue("Bad V80_LK signature")]
        LM_BADCODE_V80_LK = -147,
        [DisplayValue("Bad V80_SIGN signature")]
        LM_BADCODE_V80_SIGN = -148,
        [DisplayValue("Bad V81_LK signature")]
        LM_BADCODE_V81_LK = -149,
        [DisplayValue("Bad V81_SIGN signature")]
        LM_BADCODE_V81_SIGN = -150,
        [DisplayValue("Bad V81_SIGN2 signature")]
        LM_BADCODE_V81_SIGN2 = -151,
        [DisplayValue("Bad V84_LK signature")]
        LM_BADCODE_V84_LK = -152,
        [DisplayValue("Bad V84_SIGN signature")]
        LM_BADCODE_V84_SIGN = -153,
        [DisplayValue("Bad V84_SIGN2 signature")]
        LM_BADCODE_V84_SIGN2 = -154,
        [DisplayValue("License key required but missing from the license certificate.")]
        LM_LK_REQ = -155,
        [DisplayValue("Bad AUTH={} signature")]
        LM_BADAUTH = -156,
        [DisplayValue("TS record invalid")]
        LM_REPAIR_NEEDED = -157,
        [DisplayValue("")]
        LM_TS_OPEN = -158,
        [DisplayValue("Invalid Fulfillment record")]
        LM_BAD_FULFILLMENT = -159,
        [DisplayValue("Invalid activation request received")]
        LM_BAD_ACTREQ = -160,
        [DisplayValue("Invalid activation request received")]
        LM_TS_NO_FULFILL_MATCH = -161,
        [DisplayValue("Invalid activation response received")]
        LM_BAD_ACT_RESP = -162,
        [DisplayValue("Can't return the fulfillment")]
        LM_CANTRETURN = -163,
        [DisplayValue("Return would exceed max count(s)")]
        LM_RETURNEXCEEDSMAX = -164,
        [DisplayValue("Return would exceed max count(s)")]
        LM_NO_REPAIRS_LEFT = -165,
        [DisplayValue("Specified operation is not allowed")]
        LM_NOT_ALLOWED = -166,
        [DisplayValue("User/host on EXCLUDE list for entitlement")]
        LM_ENTLEXCLUDE = -167,
        [DisplayValue("User/host not in INCLUDE list for entitlement")]
        LM_ENTLNOTINCLUDE = -168,
        [DisplayValue("Activation error")]
        LM_ACTIVATION = -169,
        [DisplayValue("Invalid date format in trusted storage")]
        LM_TS_BADDATE = -170,
        [DisplayValue("Encryption failed")]
        LM_ENCRYPTION_FAILED = -171,
        [DisplayValue("Encryption failed")]
        LM_DECRYPTION_FAILED = -172,
        [DisplayValue("Bad filter context")]
        LM_BADCONTEXT = -173,
        [DisplayValue("SUPERSEDE and SUPERSEDE_SIGN can't be used at the same time")]
        LM_SUPERSEDE_CONFLICT = -174,
        [DisplayValue("Invalid SUPERSEDE_SIGN syntax")]
        LM_INVALID_SUPERSEDE_SIGN = -175,
        [DisplayValue("SUPERSEDE_SIGN does not contain any license signature")]
        LM_SUPERSEDE_SIGN_EMPTYSTRING = -176,
        [DisplayValue("ONE_TS_OK is not supported in this Windows Platform.")]
        LM_ONE_TSOK_PLATFORM_ERR = -177,
        [DisplayValue("Failed to create or reopen the mutex. Terminal Server Remote Client checkout not allowed.")]
        LM_ONE_TSOK_MTX_ERR = -178,
        [DisplayValue("Only One Terminal Server Remote Client checkout is allowed for this feature.")]
        LM_ONE_TSOK_ERR = -179,
        /// <summary>
        /// The messages for -180, -181 and -182 embed their own code numbers, like those for -79 to
        /// -81.
        /// </summary>
        [DisplayValue("Internal Error - 180. Please report to Acresso Software Inc.")]
        LM_SSIDNULL = -180,
        [DisplayValue("Internal Error - 181. Please report to Acresso Software Inc.")]
        LM_SMTXNOTREL = -181,
        [DisplayValue("Internal Error - 182. Please report to Acresso Software Inc.")]
        LM_MTXNOPERM = -182,
        /// <summary>
        /// Composite hostid failures use -126, -127 and -183, so, like the borrow codes, they need
        /// an explicit list rather than a range.
        /// </summary>
        [DisplayValue("More than one ethernet hostid not supported in composite hostid definition.")]
        LM_COMPOSITEID_EHTER_ERR = -183,
        [DisplayValue("The number of characters in the license file paths exceeds the permissible limit.")]
        LM_LIC_FILE_CHAR_EXCEED = -184,
        /// <summary>
        /// LM_LAST_ERRNO shares -184 with the member above and marks the lowest library code, so a
        /// library code v satisfies LM_LAST_ERRNO &lt;= v &lt;= LM_NOERROR. A loop over that range
        /// visits 185 values and meets -184 only once, even though it has two names.
        /// </summary>
        [DisplayValue("The last valid error number")]
        LM_LAST_ERRNO = -184,

        /*DEFINITIONS FOR API*/

        [DisplayValue("License not yet checked out.")]
        NotCheckedOut = 1,
        /// <summary>
        /// The positive API codes all sit above LM_NOERROR, so v &gt; LM_NOERROR tells them apart
        /// from library codes. Enum.GetValues sorts by unsigned magnitude, which places 0 through 5
        /// ahead of every negative code.
        /// </summary>
        [DisplayValue("Status Check Failed")]
        StatusCheckFailed = 2,
        /*OBJECTS CAN RETURN THESE*/
        APICALL_FAILED = 3,
        /// <summary>
        /// JOBHANDLE_NULL, POINTER_NULL and APICALL_FAILED have no DisplayValue attribute, unlike
        /// every other member, so no message text is attached to the values 3 to 5.
        /// </summary>
        JOBHANDLE_NULL = 4,
        POINTER_NULL = 5,
    }
}

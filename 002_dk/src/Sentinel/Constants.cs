/*
 * Collects the program's settings vocabulary: key names under which options are stored and looked
 * up, each usually paired with a default of the matching type, plus numeric result codes and two
 * interchangeable sets of service addresses. The Address field selects one IAddresses set when the
 * type is initialized. Code that needs a server URL, or must decide whether a stored URL belongs
 * to the active set, can go through that field. The address sets keep no state, so one shared
 * instance of each serves every caller. Const members are copied into callers when they are built,
 * while the static fields are read at run time and can be reassigned by any code.
 */
namespace Sentinel
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The class itself is not static, but every field shown is const or static, so members are
    /// reached through the type name and an instance carries nothing of its own.
    /// </summary>
    public class Constants
    {
        // Properties
        // Debug består lige nu kun af delay....
        public const string debugDelayPropName = "DebugDelay";

        public const string exchangeIdentifier = "__exchange";

        public const string serveradministrationIdentifier = "__serveradministration";

        public const string RepeatInterfaceCallsPropName = "RepeatInterfaceCalls";

        public const string PopupDelayPropName = "PopupDelay";

        // Misc
        public const string PerformanceProfilePropName = "PerformanceProfile";
        public const bool defaultPerformanceProfile = false;

        /// <summary>
        /// Each bool default sits on the line after its key. All the Log... switches in this group
        /// default to false, so those logs stay off until a stored value turns them on.
        /// </summary>
        public const string LogUserProjectWarningsPropName = "LogUserProjectWarnings";
        public const bool defaultLogUserProjectWarnings = false;

        public const string LogTriggetUserWarningsPropName = "LogTriggetUserWarnings";
        public const bool defaultLogTriggetUserWarnings = false;

        public const string LogConnectionWarningsPropName = "LogConnectionWarnings";
        public const bool defaultLogConnectionWarnings = false;

        public const string LogInsertsPropName = "LogInserts";
        public const bool defaultLogInserts = false;

        public const string LogImportsPropName = "LogImports";
        public const bool defaultLogImports = false;

        /// <summary>
        /// This key field lacks the PropName suffix its neighbours carry, as does CheckSynkYdernr
        /// below, so a search for names ending in PropName misses both.
        /// </summary>
        public const string CheckDBA = "CheckDBA";
        public const bool defaultCheckDBA = false;

        public const string CheckSynkYdernr = "CheckSynkYdernr";
        /// <summary>
        /// CheckSynkYdernr is the only switch in this group whose default is true.
        /// </summary>
        public const bool defaultCheckSynkYdernr = true;

        public const string UseNewImportPropName = "UseNewImport";
        public const bool defaultUseNewImport = false;

        public const string LogSocketRemotingPropName = "LogSocketRemoting";
        public const bool defaultLogSocketRemoting = false;

        /// <summary>
        /// Each address set is created once, during type initialization, and that single instance
        /// is what every reader of these fields shares. The EvreLia set's RequiresResetToDefault
        /// reads DALVILIXAddress at call time, so this field must hold an instance whenever that
        /// method runs.
        /// </summary>
        public static IAddresses DALVILIXAddress = new DALVILIXAddresses();
        public static IAddresses EvreLiaAddress = new EvreLiaAddresses();
        /// <summary>
        /// Address picks the active address set. C# runs static field initializers in textual
        /// order, so DALVILIXAddress and EvreLiaAddress must stay declared above this line, or
        /// Address would be captured as null.
        /// </summary>
        public static IAddresses Address = EvreLiaAddress;

        /// <summary>
        /// Supplies fixed answers for the seven URL properties of IAddresses. Each getter returns
        /// the same literal on every call, and the class has no fields, so the one instance held in
        /// DALVILIXAddress can be shared freely.
        /// </summary>
        public class DALVILIXAddresses : IAddresses {
            public string DefaultRestoreDataServerUrl {
                get { 
                    // In this set the three Default... server URLs share one host and differ only
                    // in the service file, while the other four properties share a second host.
                    return "http://203.0.113.10/sentinelrestore.asmx";
                }
            }
            public string DefaultServerUrl {
                get {
	                return "http://203.0.113.10/sentinel.asmx";
                }
            }
            public string DefaultUpdServerURL {
                get {
                   return "http://203.0.113.10/sentinelUpdateService.asmx";
                }
            }
            public string Direkte_linkServiceUrl {
                get {
                    return "https://www.legacy-portal.example/direkte_link.php";
                }
            }

            public string SessionIdServiceUrl { 
                get {
                    return "https://www.legacy-portal.example/sessionsid.php";
                }
            }
            public string PraksisOpsaetningPDFUrl {
                get { 
                    return "https://www.legacy-portal.example/vejledninger/sentinel/klientadministration/praksisopsaetning.pdf";
                }
            }
            public string MyIPServiceUrl { 
                get {
                    return "https://www.legacy-portal.example/myip.php";
                }
            }
            /// <summary>
            /// Same rule as the EvreLia check, with the DALVILIX host fragments. The match is a
            /// substring test on Host, and null or malformed input falls through to false.
            /// </summary>
            public bool AddressInThisDomain(string url) {
                // The Uri(string) constructor throws on null and on a relative or malformed
                // string. The empty catch turns each of those cases into the false at the end
                // instead of an exception for the caller.
                try {
                    Uri address = new Uri(url);
                    // Host holds neither scheme, port nor path, so the same host matches over http
                    // or https and on any port. The three fragments are tried in order, and the
                    // first hit is enough to return true.
                    return address.IsAbsoluteUri && (address.Host.Contains("203.0.113.10") || address.Host.Contains("legacy-portal.example") || address.Host.Contains("legacy-site.example"));
                        
                }
                catch {
                }
                // Only reached after the constructor or Host threw, since the try block otherwise
                // returns.
                return false;
            }
            /// <summary>
            /// The DALVILIX set never asks for a reset, whatever url is given.
            /// </summary>
            public bool RequiresResetToDefault(string url) {
                return false;
            }
        }

        /// <summary>
        /// The set that Address starts with. Its three Default... server URLs share one host over
        /// https, and the other four share a second host. Its domain test checks two host fragments
        /// rather than the three used by the DALVILIX set.
        /// </summary>
        public class EvreLiaAddresses : IAddresses {
            public string DefaultRestoreDataServerUrl {
                get {
                    return "https://centralserver.dataservice.example/sentinelrestore.asmx";
                }
            }
            public string DefaultServerUrl {
                get {
	                return "https://centralserver.dataservice.example/sentinel.asmx";
                }
            }
            public string DefaultUpdServerURL { 
                get {
                   return "https://centralserver.dataservice.example/sentinelUpdateService.asmx";
                }
            }
            public string Direkte_linkServiceUrl {
                get {
                    return "https://dataservice.example/direkte_link.php";
                }
            }

            public string SessionIdServiceUrl {
                get {
                    return "https://dataservice.example/sessionsid.php";
                }
            }
            public string PraksisOpsaetningPDFUrl {
                get {
                    return "https://dataservice.example/vejledninger/sentinel/klientadministration/praksisopsaetning.pdf";
                }
            }
            public string MyIPServiceUrl {
                get {
                    return "https://dataservice.example/myip.php";
                }
            }
            public bool AddressInThisDomain(string url) {
                try {
                    Uri address = new Uri(url);
                    // Works the same way as the DALVILIX test: parse, require an absolute URI,
                    // then substring-match Host against this set's own two fragments. A host that
                    // only embeds a fragment, for example with extra labels in front of it, also
                    // counts as in this domain.
                    return address.IsAbsoluteUri && (address.Host.Contains("203.0.113.11") || address.Host.Contains("dataservice.example"));                        
                }
                catch {
                }
                return false;
            }
            /// <summary>
            /// True only when the url belongs to the DALVILIX set, so an address stored from that
            /// set is reported as needing a reset to this set's defaults. An address from this set,
            /// or from neither set, is left alone.
            /// </summary>
            public bool RequiresResetToDefault(string url) {
                // Asks the instance currently held in the static DALVILIXAddress field rather than
                // a new object, so reassigning that field changes this answer. A url that DALVILIX
                // rejects gives false, including null or malformed input, because that method
                // catches its own parse failures.
                return DALVILIXAddress.AddressInThisDomain(url);
            }
        }
        /// <summary>
        /// The contract both address sets fulfil. Address is typed as this interface, so a member
        /// added here must be added to both nested classes, or the build fails.
        /// </summary>
        public interface IAddresses {
            string DefaultRestoreDataServerUrl { get; }
            string DefaultServerUrl { get; }
            string DefaultUpdServerURL { get; }

            string Direkte_linkServiceUrl { get; }

            string SessionIdServiceUrl { get; }

            string PraksisOpsaetningPDFUrl
            {
                get;
            }
            string MyIPServiceUrl { get; }

            /// <summary>
            /// Reports whether a URL's host belongs to this set. Both implementations shown parse
            /// the string themselves and answer false rather than throwing on bad input.
            /// </summary>
            bool AddressInThisDomain(string url);

            /// <summary>
            /// Reports whether a stored URL should be replaced by this set's defaults. Of the two
            /// sets shown, only EvreLia can return true, and only for URLs in the DALVILIX domain.
            /// </summary>
            bool RequiresResetToDefault(string url);
        }
        
        /// <summary>
        /// Unlike the consts above, this key and most of the keys below are ordinary static fields.
        /// They are read at run time and can be reassigned from anywhere, so a changed value takes
        /// effect without rebuilding callers.
        /// </summary>
        public static string versionPropName = "Version";
        /// <summary>
        /// The three codes 0, 1 and 2 are distinct values. Any stored or compared copy of them
        /// relies on these exact numbers, so renumbering would change the meaning of values already
        /// saved.
        /// </summary>
        public const int overfoerselsmaadeAlt = 0;
        public const int overfoerselsmaadeIntet = 1;
        public const int overfoerselsmaadePrProjekt = 2;

        /// <summary>
        /// Communication result codes.
        /// </summary>
        public const int comOK = 0;
        public const int comError = 1;
        public const int comErrorToClient = 2;
        public const int ComErrorNotReg = 3;
        public const int comConnecting = 4;
        /// <summary>
        /// The communication codes (0 to 4 and 1000) and the check codes below (10 to 100) do not
        /// overlap. A single int therefore never means both a communication result and a check
        /// result.
        /// </summary>
        public const int comAbort = 1000;



        /// <summary>
        /// Check result codes.
        /// </summary>
        public const int checkComOk = 10;
        public const int checkComChecking = 20;
        /// <summary>
        /// Warning, no-users and turned-off take the consecutive values 30, 31 and 32, between
        /// checking at 20 and data-ignored at 100.
        /// </summary>
        public const int checkComWarning = 30;
        public const int checkComNoUsers = 31;
        public const int checkComTurnedOff = 32;
        public const int checkComDataIgnored = 100;



        // Properties
        // - Opdaterings Server
        public static string defaultBuildData = "Yes";
        public static string defaultNotBuildData = "Not";
        /// <summary>
        /// The stored key is the shorter string shown here, not the field name, so a lookup by key
        /// text must use "UpdatePatientSidstModtaget".
        /// </summary>
        public const string UpdatePatientSidstModtagetOnCentralServerPropName = "UpdatePatientSidstModtaget";
        public const bool defaultUpdatePatientSidstModtagetOnCentralServer = true;

        public const string UseAbonnementServicePropName = "UseAbonnementService";
        public const bool defaultUseAbonnementService = false;

        public const string UseDownloadDataPropName = "UseDownloadData";
        public const bool defaultUseDownloadData = false;

        public const string AbonnementFailuresRetryAfterMinPropName = "AbonnementFailuresRetryAfterMin";
        /// <summary>
        /// One day (24 × 60 minutes) between retries after failures.
        /// </summary>
        public const int defaultAbonnementFailuresRetryAfterMin = 1440;

        public const string AbonnementErrorsToFailPropName = "AbonnementErrorsToFail";
        public const int defaultAbonnementErrorsToFail = 5;

        public const string LogSqlStmtsPropName = "LogSqlStmts";
        public const bool defaultLogSqlStmts = false;

        public const string LogSqlErrorsPropName = "LogSqlErrors";
        public const bool defaultLogSqlErrors = false;

        public const string LogStatesPropName = "LogStates";
        public const bool defaultLogStates = false;

        public const string TraceStatesPropName = "TraceStates";
        /// <summary>
        /// The number of state lines kept per thread for Logs.DumpTraces; 0 keeps none.
        /// </summary>
        public const int defaultTraceStates = 0;

        public const string LogProjectStatusRequestsPropName = "LogProjectStatusRequests";
        public const bool defaultLogProjectStatusRequests = false;

        public static string MinLogSeverityPropName = "MinLogSeverity";
        /// <summary>
        /// The default is the text "2" rather than an int, so whatever reads this key has to
        /// convert it. The scale of severities is not set out in this class.
        /// </summary>
        public static string DefaultMinLogSeverity = "2";

        public static string updSrvLogFilePropName = "LogFileName";

        public static string updSrvNewSentinelZipDirPropName = "NewSentinelZipDir";
        public static string defaultUpdSrvNewSentinelZipDir = "";

        // -- Loader
        public static string UseNIPLoaderPropName = "UseNIPLoader";
        public static string UseDiaBaseLoaderPropName = "UseDiaBaseLoader";
        public static string UsePJournalLoaderPropName = "UsePJournalLoader";
        public static string UseAbonnementLoaderPropName = "UseAbonnementLoader"; // abonnement list
        /// <summary>
        /// These two are values, not keys: a Yes and No text pair for the four Use...LoaderPropName
        /// keys above. UseLoader holds the same text as selectYes further down.
        /// </summary>
        public static string UseLoader = "Yes";
        public static string DefaultNotUseLoader = "No";

        // - Central Server
        public static string centralServerBRDSLogFilePropName = "CentralServerBRDSLogFileName";
        public static string securityBRDSLogFilePropName = "SecurityBRDSLogFileName";

        public static string restoreDataDirNamePropName = "RestoreDataDir";
        /// <summary>
        /// In a regular literal the doubled backslash is one character. The @-prefixed paths
        /// further down write the same separator singly.
        /// </summary>
        public static string defaultRestoreDataDir = "c:\\RestoreData";

        public static string restoreDataMaxRecordsInFilePropName = "RestoreDataMaxRecords";
        public static int defaultRestoreDataMaxRecordsInFile = 10000;

        public static string ShowEditTransferModesPropName = "ShowEditTransferModes";
        public static int defaultShowEditTransferModes = 0;

        /// <summary>
        /// This is a composite format string for string.Format, where {0} is replaced by one
        /// argument, giving each variant its own key. For example, an argument of 3 yields
        /// PJournal_3_NumberOfFilesInZip, and that key pairs with the int default below.
        /// </summary>
        public static string PJournalNumberOfFilesInZipPropNameFormat = "PJournal_{0}_NumberOfFilesInZip";
        public static int defaultPJournalNumberOfFilesInZip = 5000;

        public static string centralServerRoleName = "CentralServer_role";
        public static string restrictedRoleName = "Restricted_role";

        public static string centralDatabaseServerNamePropName = "CentralDatabaseServer";
        public static string centralDatabaseUserPropName = "CentralDatabaseUser";
        public static string centralDatabasePasswordPropName = "CentralDatabasePassword";
        public static string centralDatabaseFilepathPropName = "CentralDatabaseFilepath";
        public static string centralDatabaseProjectDataStatus = "ProjectDataStatus";

        public static string centralServerLogFilePropName = "CentralServerLogFileName";

        public static string webServiceLogFilePropName = "WebServiceLogFileName";

        public static string securityLogFilePropName = "SecurityLogFileName";

        public static string buildDecryptDataPropName = "BuildDecryptData";

        public static string centralAdminUserPropName = "CentralAdminUser";
        public static string centralAdminPasswordPropName = "CentralAdminPassword";

        public static string defaultCentralDatabaseServerName = "localhost";
        public static string defaultCentralDatabaseUser = "centraldbuser";
        public static string defaultCentralDatabasePassword = "<CENTRAL_DATABASE_PASSWORD>";
        public static string defaultCentralDatabaseFilepath = "";
        /// <summary>
        /// These are the two text values paired with the ProjectDataStatus key. Ordinary string
        /// equality in C# is case-sensitive, so a comparison must match them exactly, including the
        /// space in "Not Ready".
        /// </summary>
        public static string defaultCentralDatabaseProjectDataReady = "Ready";
        public static string defaultCentralDatabaseProjectDataNotReady = "Not Ready";

        public static string defaultCentralAdminUser = "centraladmin";
        public static string defaultCentralAdminPassword = "<CENTRAL_ADMIN_PASSWORD>";

        public static string centralDatabaseWSUserPropName = "CentralDatabaseWSUser";
        public static string centralDatabaseWSPasswordPropName = "CentralDatabaseWSPassword";
        public static string defaultCentralDatabaseWSUser = "wsuser";
        public static string defaultCentralDatabaseWSPassword = "<CENTRAL_DATABASE_WS_PASSWORD>";

        /// <summary>
        /// This is the same key string as updSrvNewSentinelZipDirPropName. Lookups through either
        /// field therefore reach one stored entry, if both read the same store.
        /// </summary>
        public static string centralNewSentinelZipDirPropName = "NewSentinelZipDir";
        public static string defaultCentralNewSentinelZipDir = "";
        
        public static string versionUserPrivilegeTypeSentinel = "Sentinel";
        public static string versionUserPrivilegeTypeService = "Service";


        // - Restore
        public static string restoreDataBufSizePropName = "RestoreDataBlockSize";
        /// <summary>
        /// 20480 is 20 × 1024. The update block sizes further down use the same figure.
        /// </summary>
        public static int defaultRestoreDataBufSize = 20480;

        public static string restoreDataRetryCommunicatePropName = "RestoreDataRetryCommunicate";
        /// <summary>
        /// Up to 30 attempts, with the wait below between them.
        /// </summary>
        public static int defaultRestoreDataRetryCommunicate = 30;

        public static string restoreDataRetryWaitCommunicatePropName = "RestoreDataRetryWaitCommunicate";
        /// <summary>
        /// Thirty attempts leave 29 gaps between them. At this wait that is 29 × 5000 = 145000 in
        /// total before the last attempt, in whatever unit the caller applies.
        /// </summary>
        public static int defaultRestoreDataRetryWaitCommunicate = 5000;

        public static string restoreDataServerURLPropName = "RestoreDataServerUrl";

        //LocalServer SOCKETSIUS
        public static string localServerSocketPortPropName = "LocalServerSocketPort";
        public static int defaultLocalServerSocketPort = 80;

        //LocalServer NEW SOCKETSIUS
        public static string localServerNewSocketPortPropName = "LocalServerNewSocketPort";

        public static string UseSocketConnectionName = "UseSocketConnection";
        /// <summary>
        /// selectYes and defaultUseSocketConnection form the Yes and No pair for the
        /// UseSocketConnection key. selectYes holds the same text as UseLoader.
        /// </summary>
        public static string selectYes = "Yes";
        public static string defaultUseSocketConnection = "No";

        public static string keepAliveTimeoutPropName = "KeepAliveTimeout";
        /// <summary>
        /// In seconds.
        /// </summary>
        public static int defaultKeepAliveTimeout = 5;

        public static string usedYdernrPropName = "UsedYdernr";
        public static string defaultUsedYdernr = "";

        // - SentinelClient
        // --- Common
        public static string serverURLPropName = "ServerUrl";
        public static string serverPortPropName = "ServerPort";

        public static string localServerHostPropName = "LocalServerHost";
        public static string localServerPortPropName = "LocalServerPort";
        public static string clientHostPropName = "ClientHost";
        public static string clientPortPropName = "ClientPort";
        public static string MaxClientSessionsPropName = "MaxClientSessions";
        public static string clientOpenPortPropName = "ClientOpenPort";

        public static string SupportCrossClientConsPropName = "SupportCrossClientCons";

        public static string LogInterfaceCallsPropName = "LogInterfaceCalls";
        /// <summary>
        /// The interface-call logging default is the text "0", while the duration switch beside it
        /// is a bool, so the two neighbouring keys are stored as different types.
        /// </summary>
        public static string defaultLogInterfaceCalls = "0";

        public static string LogInterfaceCallsDurationPropName = "LogInterfaceCallsDuration";
        public static bool defaultLogInterfaceCallsDuration = false;

        /// <summary>
        /// This default belongs to RepeatInterfaceCallsPropName, which is declared as a const near
        /// the top of the class rather than beside it.
        /// </summary>
        public static int defaultRepeatInterfaceCalls = 1;

        public static string ClientIdentifierPropName = "ClientIdentifier";
        /// <summary>
        /// A pattern: the client puts its machine name and Windows session id in place of MachineName
        /// and SessionId (and a Guid, a random number or its IP address in place of Guid, Random and
        /// IPAddress).
        /// </summary>
        public static string defaultClientIdentifier = "MachineName_SessionId";

        // -- Local Server
        public static string SetMultiStatus = "SetMultiStatus";
        public static bool defaultSetMultiStatus = false;
        /// <summary>
        /// The stored key is "LastUpdate", not the field name. The same applies to "LastDownload"
        /// on the next line and to "LastBackup" further down.
        /// </summary>
        public static string lastSuccessFullUpdatePropName = "LastUpdate";
        public static string lastSuccessFullDownloadPropName = "LastDownload";

        public static string databaseServerNamePropName = "DatabaseServer";
        public static string databaseUserPropName = "DatabaseUser";
        public static string databasePasswordPropName = "DatabasePassword";
        public static string databaseFilepathPropName = "DatabaseFilepath";
        public static string ydernumrePropName = "Ydernumre";

        public static string localServerLogFilePropName = "LocalServerLogFileName";

        public static string databaseInitTimeoutPropName = "DatabaseInitTimeout";
        public static string clientConnectTimeoutPropName = "ClientConnectTimeout";
        public static string clientTestConnectTimeoutPropName = "ClientTestConnectTimeout";
        public static string exchangeConnectTimeoutPropName = "ExchangeConnectTimeout";

        public static string buildProjectPatientTriggetPropName = "BuildProjectPatientTrigget";

        public static string createActuelTransferModesPropName = "CreateActuelTransferModes";
        public static string localShowLastUpdatePropName = "ShowLastUpdate";

        public static string minIpAddrPropName = "MinIpAddress";
        public static string maxIpAddrPropName = "MaxIpAddress";

        /// <summary>
        /// Together the two defaults span the full IPv4 range from the lowest to the highest
        /// address.
        /// </summary>
        public static string defaultMinIpAddr = "0.0.0.0";
        public static string defaultMaxIpAddr = "255.255.255.255";

        public static string defaultIpAddr = "0.0.0.0";

        public static int defaultServerPort = 80;

        /// <summary>
        /// The local server and the client both default to the loopback address. Their ports differ
        /// by one (9051 and 9050), so both can listen on the same machine.
        /// </summary>
        public static string defaultLocalServerHost = "127.0.0.1";
        public static int defaultLocalServerPort = 9051;

        public static string defaultClientHost = "127.0.0.1";
        public static int defaultClientPort = 9050;

        public static string defaultDatabaseServerName = "localhost";
        public static string defaultDatabaseUser = "localdbuser";
        public static string defaultDatabasePassword = "<DATABASE_PASSWORD>";
        public static string defaultDatabaseFilepath = "";
        /// <summary>
        /// Timeouts; the client reads ClientConnectTimeout as seconds.
        /// </summary>
        public static int defaultDatabaseInitTimeout = 120;
        public static int defaultClientConnectTimeout = 300;
        public static int defaultClientTestConnectTimeout = 30;
        public static int defaultExchangeConnectTimeout = 3600;

        public static string RetryCommunicatePropName = "RetryCommunicate";
        /// <summary>
        /// Thirty attempts with the wait below between them give 29 gaps. That is 29 × 30000 =
        /// 870000 of waiting in all before the final attempt.
        /// </summary>
        public static int defaultRetryCommunicate = 30;

        public static string RetryWaitCommunicatePropName = "RetryWaitCommunicate";
        /// <summary>
        /// The wait between the RetryCommunicate attempts.
        /// </summary>
        public static int defaultRetryWaitCommunicate = 30000;

        public static string MaxRecordsToSendPropName = "MaxRecordsToSend";
        public static int defaultMaxRecordsToSend = 500;

        public static string WebServiceCompleteTimeoutPropName = "WebServiceCompleteTimeout";
        public static int defaultWebServiceCompleteTimeout = 300000;

        /// <summary>
        /// The stored key text "dumpXML" bears no resemblance to the field name, and likewise
        /// "dumpXMLDir" below, so a search by key must use these strings.
        /// </summary>
        public static string ExtendedLogPropName = "dumpXML";
        public static int defaultExtendedLog = 0;

        public static string ExtendedLogDirPropName = "dumpXMLDir";
        public static string defaultExtendedLogDir = "c:\\temp";

        public static string UploadIntervalMinPropName = "UploadInterval";
        /// <summary>
        /// Every two hours (120 minutes).
        /// </summary>
        public static int defaultUploadIntervalMin = 120;

        /// <summary>
        /// Each of the seven day groups from here down follows one pattern: a day key, then the
        /// same name followed by HH, then by MM. The field names say Timer and Minut where the keys
        /// say HH and MM.
        /// </summary>
        public static string UploadMandagPropName = "UploadMandag";
        public static string UploadMandagTimerPropName = "UploadMandagHH";
        public static string UploadMandagMinutPropName = "UploadMandagMM";

        public static string UploadTirsdagPropName = "UploadTirsdag";
        public static string UploadTirsdagTimerPropName = "UploadTirsdagHH";
        public static string UploadTirsdagMinutPropName = "UploadTirsdagMM";

        public static string UploadOnsdagPropName = "UploadOnsdag";
        public static string UploadOnsdagTimerPropName = "UploadOnsdagHH";
        public static string UploadOnsdagMinutPropName = "UploadOnsdagMM";

        public static string UploadTorsdagPropName = "UploadTorsdag";
        public static string UploadTorsdagTimerPropName = "UploadTorsdagHH";
        public static string UploadTorsdagMinutPropName = "UploadTorsdagMM";

        public static string UploadFredagPropName = "UploadFredag";
        public static string UploadFredagTimerPropName = "UploadFredagHH";
        public static string UploadFredagMinutPropName = "UploadFredagMM";

        public static string UploadLoerdagPropName = "UploadLoerdag";
        public static string UploadLoerdagTimerPropName = "UploadLoerdagHH";
        public static string UploadLoerdagMinutPropName = "UploadLoerdagMM";

        public static string UploadSoendagPropName = "UploadSoendag";
        public static string UploadSoendagTimerPropName = "UploadSoendagHH";
        public static string UploadSoendagMinutPropName = "UploadSoendagMM";

        public static string UploadNumOfDaysPropName = "UploadNumOfDays";
        public static int defaultUploadNumOfDays = 7;
        public static string NumOfReplyThreadsPropName = "NumOfReplyThreads";
        public static int defaultNumOfReplyThreads = 10;

        public static string NumOfServerQueueThreadsPropName = "NumOfServerQueueThreads";
        public static int defaultNumOfServerQueueThreads = 2;

        public static string SizeOfServerDBPoolPropName = "SizeOfServerDBPool";
        public static int defaultSizeOfServerDBPool = 5;

        public static string BackupFilenamePatternPropName = "BackupFilenamePattern";
        /// <summary>
        /// Despite the name, the default is a single fixed path with no placeholder in it.
        /// </summary>
        public static string defaultBackupFilenamePattern = "c:\\SentinelDB.bck";

        public static string AutoBackupPropName = "AutoBackup";
        public static int defaultAutoBackup = 1;

        public static string AutoBackupHHPropName = "AutoBackupHH";
        /// <summary>
        /// Read as an hour and a minute, this default and the next give a backup time of 00:00.
        /// </summary>
        public static int defaultAutoBackupHH = 0;

        public static string AutoBackupMMPropName = "AutoBackupMM";
        public static int defaultAutoBackupMM = 0;

        public static string AutoBackupAllowedOnNetworkPropName = "AutoBackupAllowedOnNetwork";
        public static int defaultAutoBackupAllowedOnNetwork = 1;

        public static string lastSuccessFullBackupPropName = "LastBackup";

        /// <summary>
        /// These are named true and false values for the update-existing-columns choice. The
        /// default equals DoUpdateExistingColumns, which is true.
        /// </summary>
        public const bool DoUpdateExistingColumns = true;
        public const bool DontUpdateExistingColumns = false;
        public const bool defaultUpdateExistingColumns = true;


        // ARCH-220 - start

        public static string sentinelUpdateVersionMutexName = "SentinelUpdateVersionMutex";


        public static string sentinelAlivePropName = "SentinelServiceLastAlive";
        public static string exchangeAlivePropName = "ExchangeServiceLastAlive";
        /// <summary>
        /// This is the same text as defaultSentinelLastVerUpd further down. All three timestamps
        /// are held as text, so whatever parses one of them must accept this exact layout.
        /// </summary>
        public static string defaultAlive = "1900-01-01 00:00:00";

        public static string numOfRealClientsPropName = "SentinelConnectedClients";

        public static string updateVersionServiceNamePropName = "UpdateVersionServiceName";
        public static string defaultUpdateVersionServiceOldName = "Sentinel UpdateVersion";
        /// <summary>
        /// Both service names are kept here: the old one contains spaces, and the new one uses
        /// underscores instead.
        /// </summary>
        public static string defaultUpdateVersionServiceName = "Sentinel_Update_Version_Service";

        public static string updateVersionServiceVersionPropName = "UpdateVersionServiceVersion";
        public static string defaultUpdateVersionServiceVersion = "0.0.0.0";

        public static string updateVersionServiceWaitIntervalPropName = "UpdateVersionServiceInterval";
        public static int defaultUpdateVersionServiceWaitInterval = 5; // minutes

        public static string updateVersionServiceLogFilePropName = "UpdateVersionServiceLogFileName";
        public static string securityUpdateVersionServiceLogFilePropName = "SecurityUpdateVersionServiceLogFileName";

        // ARCH-220 - end

        public static string nextUpgradeSentinelServerPropName = "UpdateNextUpgrade";

        public static string UpdServerURLPropName = "UpdateServerUrl";

        public static string UpdBufSizePropName = "UpdateBlockSize";
        public static int defaultUpdBufSize = 20480;

        public static string UpdRetryCommunicatePropName = "UpdateRetryCommunicate";
        public static int defaultUpdRetryCommunicate = 30;

        public static string UpdRetryWaitCommunicatePropName = "UpdateRetryWaitCommunicate";
        public static int defaultUpdRetryWaitCommunicate = 5000;

        public static string UpdNewZipDirPropName = "UpdateNewZipDir";
        /// <summary>
        /// The @ prefix makes this a verbatim literal, so single backslashes stand as written.
        /// </summary>
        public static string defaultUpdNewZipDir = @"c:\sentinel\newest";

        public static string UpdMaxBackupsPropName = "UpdateLocalBackups";
        public static int defaultUpdMaxBackups = 3;
        public static string UpdLastWasOkPropName = "UpdateOk";
        public static int defaultUpdLastWasOk = 1;
        public static string UpdIndberetStatusPropName = "UpdateIndberetStatus";
        public static int defaultIndberetStatus = 1;
        public static string UpdAutoUpdatePropName = "UpdateAuto";
        public static int defaultUpdAutoUpdate = 1;
        /// <summary>
        /// The stored key is the text as spelled here, which differs from the field name. A lookup
        /// must use this exact spelling, or it reaches a different key.
        /// </summary>
        public static string exchangeVersionPropName = "ExhangeVersion";
        public static string defaultExchangeVersion = "0.0.0.0";
        public static string sentinelVersionPropName = "SentinelVersion";
        public static string defaultSentinelVersion = "0.0.0.0";
        public static string sentinelLastVerUpdPropName = "SentinelLastVerUpd";
        public static string defaultSentinelLastVerUpd = "1900-01-01 00:00:00";

        public static string UpdTidspunktBrugesPropName = "UpdateTid";
        /// <summary>
        /// This is the text "true" rather than a bool, so the key is stored and compared as a
        /// string, unlike the bool defaults near the top.
        /// </summary>
        public static string defaultUpdTidspunktBruges = "true";

        public static string UpdTidspunktHHPropName = "UpdateTidHH";
        public static int defaultUpdTidspunktHH = 0;

        public static string UpdTidspunktMMPropName = "UpdateTidMM";
        public static int defaultUpdTidspunktMM = 0;
        /// <summary>
        /// This key and the three client keys after it reuse the exact key strings of UpdNewZipDir,
        /// UpdBufSize, UpdRetryCommunicate and UpdRetryWaitCommunicate above. Only the defaults
        /// differ, in the directory and in the retry wait of 2000 against 5000.
        /// </summary>
        public static string UpdClientNewZipDirPropName = "UpdateNewZipDir";
        public static string defaultUpdClientNewZipDir = @"c:\sentinel\clients";

        public static string UpdClientBufSizePropName = "UpdateBlockSize";
        public static int defaultUpdClientBufSize = 20480;

        public static string UpdClientRetryCommunicatePropName = "UpdateRetryCommunicate";
        public static int defaultUpdClientRetryCommunicate = 30;

        public static string UpdClientRetryWaitCommunicatePropName = "UpdateRetryWaitCommunicate";
        /// <summary>
        /// Thirty attempts with 29 gaps of 2000 give 58000 of waiting in all.
        /// </summary>
        public static int defaultUpdClientRetryWaitCommunicate = 2000;

        /// <summary>
        /// Unlike the four keys before it, this key text is its own ("UpdateClientBackups"). It
        /// does not share "UpdateLocalBackups" with UpdMaxBackupsPropName.
        /// </summary>
        public static string UpdClientMaxBackupsPropName = "UpdateClientBackups";
        public static int defaultUpdClientMaxBackups = 3;
        public static string UpdClientAutoUpdatePropName = "UpdateClientAuto";
        public static int defaultUpdClientAutoUpdate = 1;
        public static string UpdClientErrormsgPropName = "UpdateClientErrormsg";
        public static string UpdClientErrornumPropName = "UpdateClientErrornum";
        public static int defaultUpdClientErrornum = 0;

        public static string RestoreDataYdernumrePropName = "RestoreDataYdernumre";

        public static string RestoreDataStartDatoPropName = "RestoreDataStartDato";

        public static string RestoreDataStatusPropName = "RestoreDataStatus";
        /// <summary>
        /// The default status is plain text rather than a code, so a comparison against it must
        /// match this string exactly.
        /// </summary>
        public static string defaultRestoreDataStatus = "Ingen aktiviteter";

        public static string RestoreDataIdPropName = "RestoreDataId";
        public static string defaultRestoreDataId = "";

        public static string DefaultTransferModePropName = "DefaultTransferMode";

        /// <summary>
        /// With three arguments, FromArgb gives a fully opaque colour, alpha 255, with red 254,
        /// green 0 and blue 254. Assigned to a WinForms Form.TransparencyKey, areas painted in
        /// exactly this colour show through, so ordinary drawing must avoid it.
        /// </summary>
        public static Color TransparencyKey = Color.FromArgb(254, 0, 254);


    }
}

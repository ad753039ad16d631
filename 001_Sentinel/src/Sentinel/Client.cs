/*
 * Runs the desktop client as a singleton remoting object. Journal systems call its many Int32
 * entry points, and each call becomes an XML command that is zipped, encrypted and posted to a
 * local server over HTTP remoting or a socket client. Public entry points queue work on inJobs and
 * return at once; the in_ methods build the XML, and rlsiSendCommand and rlsipostCommand send it
 * from the serverJobs queue. Server messages arrive through reply, move to the GUI thread and are
 * dispatched by root element name in gui_reply. Start must run first, StartConnecting opens the
 * listen ports and registers, and gui_shutdown ends everything once.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Net;
using dk.dalvilix.GUI;
using System.Net.NetworkInformation;
using Sentinel;
using Client;
using dk.welvelio.Communication;
using dk.welvelio.Sockets.Remoting;
using dk.dalvilix.MessageBoxs;
using SentinelLib.ToolPanel;
using dk.dalvilix.Popup;
using dk.dalvilix.Job;
using dk.dalvilix.Util;
using dk.dalvilix.Script.XmlScript;
using dk.dalvilix.sentinel.Models.SentinelSchema;
using dk.dalvilix.sentinel.Models.SentinelSchema.Runtime;
using dk.welvelio.Log;
using dk.welvelio.Property;
using dk.welvelio.SystemEx;

namespace Sentinel
{
    /// <summary>
    /// Implements the interfaces used by the journal side, the async reply channel, the GUI
    /// executer and client services, so one instance serves all of them. Deriving from
    /// MarshalByRefObject makes remoting hand out references to this object rather than copies.
    /// </summary>
    public class Client : MarshalByRefObject, ISentinelInterfaceInternal, IAsyncReply, IGuiExecuterCallback, IClientService
    {
        /// <summary>
        /// Application name and object name that make up the path of the server's HTTP remoting
        /// endpoint in CreateOrRefreshRLSI. The object name is also the lookup name in socket mode.
        /// </summary>
        private static readonly String remoting_appname = "SentinelLocalServer";
        private static readonly String remoting_rlsi_classname = "ServerInterface";

        /// <summary>
        /// Lock and instance for getInstance; the constructor is private, so every caller shares
        /// this one object.
        /// </summary>
        private static object synchRoot=new object();
        private static Client singleton = null;

        /// <summary>
        /// Runs delegates on the GUI thread. Methods prefixed gui_ are meant to run there, and
        /// reply, indsaetPost and the server-search callbacks hop onto it.
        /// </summary>
        GuiExecuter GuiJobs;
        /// <summary>
        /// Tells whether the NetworkChange handlers are attached; a lock on the NetworkChange type
        /// guards it, so attach and detach each happen once.
        /// </summary>
        public bool Networklistenerattached;

        private const bool MULTICHANNELS = false;
        private const bool ALLOWIPV6 = false;
        /// <summary>
        /// Set only after OpenListenChannels has registered both channels, and cleared by
        /// CloseListenChannels and by shutdown. in_StartConneting throws when it is still false
        /// after the port search.
        /// </summary>
        private bool listens;   //er kommunikationslaget oppe at running?
        /// <summary>
        /// Channels bound to the chosen local address at clientport minus one, keyed by that
        /// address, or by loopback when none was found; null while closed.
        /// </summary>
        private Dictionary<IPAddress, HttpChannel> MULTIchannels=null;

        /// <summary>
        /// Second channel, listening on loopback at clientport itself.
        /// </summary>
        private System.Runtime.Remoting.Channels.Http.HttpChannel channel2;


        /// <summary>
        /// Proxy to the server's command interface. CreateOrRefreshRLSI creates it and every send
        /// and post uses it, so commands fail until it exists.
        /// </summary>
        private IServerInterface rlsi;  //interface til servertingene
        /// <summary>
        /// Wraps this object for the server to call back. Its unique id feeds the Guid token of the
        /// client identifier and is kept across refreshes.
        /// </summary>
        private AsyncReply sender;      //den der står for at sende reply's til 
                                        //asynkrone kald (lokale kald)

        private string server;          //ip-nr eller host-navn på serveren
        /// <summary>
        /// Host and port are read again from properties on every connect attempt.
        /// </summary>
        private int serverport;         //port u. som serveren lytter paa

        /// <summary>
        /// Port currently listened on. OpenOrRefreshListenChannels chooses it, and it is written to
        /// properties after connecting so other processes can find this client.
        /// </summary>
        private int clientport;         //den port klienten skal have 
        /// <summary>
        /// Built from a property template by SetOrUpdateClientIdentifier and sent with Register and
        /// KeepAlive.
        /// </summary>
        private string ThisClientIdentifier = "NoName";   //Brugt ved kommunikation med sentinelserveren
        /// <summary>
        /// True after a successful Register; gui_shutdown sends Unregister only when it is set.
        /// </summary>
        private bool clientRegistered;      //er denne sentinelklient registreret hos lokaleserveren? 

        private String clientStatusText = "Ingen besked";        //Tekstbesked om tilstanden af Sentinelklienten
        /// <summary>
        /// Holds a Constants status code, starting at 1. Connection, keep-alive and reply handlers
        /// write it from different threads, and checkClientStatus reads it.
        /// </summary>
        private ThreadSafeLong clientStatus = new ThreadSafeLong(1L);
        /// <summary>
        /// Last token received in a keepalive message. Its DB_Id parameter is used for report
        /// calls, with a fallback text when it is absent.
        /// </summary>
        private Sentinel.Interfaces.SQI.SQIToken serverToken = new Sentinel.Interfaces.SQI.SQIToken("SentinelServer");
        /// <summary>
        /// Time of the last server message other than keepalivelocal. MinValue makes
        /// checkClientStatus treat the server as silent until the first message arrives.
        /// </summary>
        private DateTime lastReplyFromLocalServer = DateTime.MinValue;
        /// <summary>
        /// In seconds; Start overwrites it from properties. It sets the check timer interval and,
        /// multiplied by three, the silence limit.
        /// </summary>
        private int keepAliveTimeout = 5;

        private Update update;

        /// <summary>
        /// Chosen on each connect from the UseSocketConnection property. It picks socket remoting
        /// over HTTP remoting in CreateOrRefreshRLSI and decides whether shutdown disposes
        /// remotingClient.
        /// </summary>
        private bool useSocket = false;
        /// <summary>
        /// Local address chosen in OpenListenChannels. It fills the IPAddress token of the
        /// identifier, and it is used as the server host when the host property holds the default
        /// name.
        /// </summary>
        private IPAddress clientIPAddress=null;
        private RemotingClient remotingClient = null;
        /// <summary>
        /// Matches XML requests to their responses. DoPostRequest is its transport, and gui_reply
        /// offers every incoming message to it first.
        /// </summary>
        private XmlRequestResponse reqresp;
        /// <summary>
        /// Tracks the logged-in user, the current patient and the projects; its change events feed
        /// the tool panel.
        /// </summary>
        private UsersContext usersContext;
        private ToolPanel toolPanel;

        /// <summary>
        /// Cached property that switches on logging in the socket callbacks at the end of the
        /// class.
        /// </summary>
        private CashedProperty<bool> LogSocketRemoting = new CashedProperty<bool>("LogSocketRemoting", false, 10000);

        private ISentinelAppContext appContext;

        /// <summary>
        /// Normalized ydernr used to choose among servers found by broadcast; null accepts the
        /// first server found.
        /// </summary>
        private string ydernr=null;
        private Sentinel.BroadCast.FindServers fs=null;

        /// <summary>
        /// Queue that runs every send and post to the server, ordered by job priority.
        /// </summary>
        private JobQueue<ServerJobPriority> serverJobs=new JobQueue<ServerJobPriority>(2,true);
        /// <summary>
        /// Queue for incoming calls and connect work, so entry points return at once and
        /// StartConnecting never blocks its caller.
        /// </summary>
        private JobQueue<ServerJobPriority> inJobs = new JobQueue<ServerJobPriority>(1, true);

        /// <summary>
        /// Flags that coordinate StartConnecting. AnyWaitingConnecting lets a single request wait,
        /// AnyConnecting marks a running attempt, and CancelConnecting asks that attempt to stop.
        /// ShouldStop is set once by gui_shutdown and ends every loop.
        /// </summary>
        private ThreadSafeBool AnyWaitingConnecting = new ThreadSafeBool(false);
        private ThreadSafeBool CancelConnecting = new ThreadSafeBool(false);
        private ThreadSafeBool AnyConnecting = new ThreadSafeBool(false);
        private ThreadSafeBool ShouldStop = new ThreadSafeBool(false);

        /// <summary>
        /// Priority for serverJobs. High is used for registration, keep-alive, login and logout so
        /// these run ahead of queued data posts.
        /// </summary>
        internal enum ServerJobPriority :int { Low=0, High=1 }
        /// <summary>
        /// What checkClientStatus returns; the values are Constants' com and checkCom codes.
        /// </summary>
        public enum ClientConnectionCheck { ALL_IS_WELL_BROKEN_PIPE = Constants.comError, PING_NOT_OK = Constants.ComErrorNotReg, PAUSED = Constants.comConnecting, ALL_IS_WELL_OK_FILE = Constants.checkComOk, SERVICE_NOT_RUNNING = Constants.checkComWarning, ALL_IS_WELL_TURNED_OFF = Constants.checkComTurnedOff }
        /// <summary>
        /// ReConnectToServer gives checkComChecking after a new registration, after which the update check runs again.
        /// </summary>
        public enum ErrorCodes { NEW_SENTINEL_AVAILABLE = Constants.checkComChecking }
        /// <summary>
        /// Signature of gui_reply, used to call it through GuiJobs.BeginInvoke and Invoke.
        /// </summary>
        private delegate int ReplyDelegate(String reply);
        /// <summary>
        /// Signature of in_indsaetPost, used with GuiJobs.BeginInvoke.
        /// </summary>
        private delegate IAsyncRes<Int32> IndsaetPostDelegate(String ClientIdentifier, String lokalid, String ydernr, String initialer, Boolean udgaaende, Boolean fraFil, Boolean paaServer, Boolean sletEfterImport, String postEllerFilNavn);
        private const AdminContext defaultAdminContext = AdminContext.ventende;
        /// <summary>
        /// Names of two property layers set up in Start: LocalMachineProps holds machine registry
        /// values and LocalProps holds current-user registry values.
        /// </summary>
        private static String LocalMachineProps = "localmachine";
        private static String LocalProps = "local";
        /// <summary>
        /// Written into icpckilde and icd10kilde by in_indsaetDiagnose4 when the caller leaves them
        /// empty.
        /// </summary>
        private static String INGEN_KILDE = "INGEN";

        /// <summary>
        /// Called only by getInstance. It loads Client.ico from the assembly folder, so
        /// construction throws when that file is missing. It then wires the request/response helper
        /// to DoPostRequest and subscribes to user, project and patient changes.
        /// </summary>
        private Client()
        {
            Icon icon = new Icon(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Client.ico");
            this.GuiJobs=new dk.dalvilix.GUI.GuiExecuter(icon, "Sentinelklient");
            this.GuiJobs.setCallback(this);
            this.GuiJobs.Enabled = true;
            // reqresp sends through DoPostRequest, so its requests share the serverJobs queue at
            // low priority.
            this.reqresp = new dk.dalvilix.Job.XmlRequestResponse(DoPostRequest);
            toolPanel = new ToolPanel();
            toolPanel.ShowLeft = false;
            usersContext = new UsersContext();
            usersContext.CurrentUserChanged += logins_CurrentUserChanged;
            usersContext.ProjectChanged += logins_ProjectChanged;
            usersContext.CurrentPatientChanged += usersContext_CurrentPatientChanged;                               
        }

        /// <summary>
        /// Transport for reqresp. It posts at low priority with throwException true, so a failure
        /// reaches reqresp as an error rather than as a default value.
        /// </summary>
        internal IAsyncRes<Int32> DoPostRequest(XmlDocument request)
        {
            return rlsipostCommand<Int32>(request.OuterXml);
        }

        /// <summary>
        /// Fails every pending reqresp request for context with errortosend.
        /// </summary>
        public void CancelAllRequests(object context, Exception errortosend)
        {
            reqresp.CancelAllRequests(context, errortosend);
        }

        /// <summary>
        /// Sends a getrecords command through reqresp with all seven filters as named parameters.
        /// The result is built from the first child of the response root, and any error is passed
        /// on unchanged as the failure.
        /// </summary>
        public IAsyncRes<DataRecords> GetPatientRecords(String tablename, int maxcount, String orderby, String ydernr, String initialer, String cpr, Boolean slettet, object context)
        {
            var doc = ComUtil.makeSimpleCommand("getrecords", new String[] { "tablename", "maxcount", "orderby", "ydernr", "initialer", "cpr", "slettet" }, new Object[] { tablename, maxcount, orderby, ydernr, initialer, cpr, slettet });
            var res = new dk.dalvilix.Job.AsyncRes<DataRecords>();
            reqresp.MakeRequest(doc, context)
                .OnSuccess((s, r) =>
                {
                    res.SetSuccess(DataRecords.Create(r.DocumentElement.ChildNodes[0], null));
                }).OnError((s, e) => {
                    res.SetFailure(e);
                });
            return res;
        }

        /// <summary>
        /// Same request/response shape as GetPatientRecords, for a query command. The where text is
        /// sent as given, so callers must quote values themselves, as QueryRegler does.
        /// </summary>
        private IAsyncRes<DataRecords> Query(String tablename, String tablealias, int maxcount, String where, String orderby, object context)
        {
            var doc = ComUtil.makeSimpleCommand("query", new String[] { "tablename", "tablealias", "maxcount", "where", "orderby" }, new Object[] { tablename, tablealias, maxcount, where, orderby });
            var res = new dk.dalvilix.Job.AsyncRes<DataRecords>();
            reqresp.MakeRequest(doc, context)
                .OnSuccess((s, r) =>
                {
                    res.SetSuccess(DataRecords.Create(r.DocumentElement.ChildNodes[0], null));
                }).OnError((s, e) => {
                    res.SetFailure(e);
                });
            return res;
        }

        /// <summary>
        /// Builds a where clause over SynkRegel, aliased sr. It selects rules that are not deleted
        /// and have an undeleted SynkYdernr row for this ydernr. That row's tilmeldt must be 1 when
        /// tilmeldt is true, or anything else when it is false, with null counting as 0. Single
        /// quotes are doubled so the value stays inside the SQL literal, e.g. 12'3 becomes 12''3.
        /// </summary>
        public IAsyncRes<DataRecords> QueryRegler(String ydernummer, Boolean tilmeldt, object context)
        {
            ydernummer = ComUtil.NormalizeYdernr(ydernummer);
            if (ydernummer != null)
                ydernummer = ydernummer.Replace("'", "''");
            String whereClause = tilmeldt
                ? String.Format(" sr.slettet!=1 and exists( select * from SynkYdernr sy where sy.regel_id=sr.s_id and sy.ydernr='{0}' and sy.slettet!=1 and coalesce(sy.tilmeldt,0)=1)", ydernummer)
                : String.Format(" sr.slettet!=1 and exists( select * from SynkYdernr sy where sy.regel_id=sr.s_id and sy.ydernr='{0}' and sy.slettet!=1 and coalesce(sy.tilmeldt,0)!=1)", ydernummer);
            // A maxcount of -1 is passed through to the server, with no ordering.
            return Query("SynkRegel", "sr", -1, whereClause, null, context);
        }

        /// <summary>
        /// These overloads build a delete or undelete command from the record's node and post it at
        /// the default low priority.
        /// </summary>
        public IAsyncRes<Int32> Delete(DataRecord datarecord)
        {
            return Delete(datarecord.Node);
        }

        public IAsyncRes<Int32> Delete(XmlNode datarecord)
        {
            XmlDocument doc = ComUtil.makeSimpleDelete(datarecord);
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        public IAsyncRes<Int32> UnDelete(DataRecord datarecord)
        {
            return UnDelete(datarecord.Node);
        }

        public IAsyncRes<Int32> UnDelete(XmlNode datarecord)
        {
            XmlDocument doc = ComUtil.makeSimpleUnDelete(datarecord);
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        /// <summary>
        /// Tells each patient-aware tool that the current patient changed.
        /// </summary>
        void usersContext_CurrentPatientChanged(object sender, EventArgs e)
        {
            foreach(IPatientAware tool in toolPanel.Tools.OfType<IPatientAware>())
                CallToolPatientChanged(tool);
        }

        /// <summary>
        /// Handles a project being added to or removed from the user. For each tool defined in the
        /// project's client extension, removed drops the tool by name. Added creates the tool, adds
        /// it to the panel and sends it the current user and patient. Other change types, and a
        /// missing extension or tool list, do nothing.
        /// </summary>
        void logins_ProjectChanged(object sender, ChangedEventArgs<SentinelProjectType> e)
        {
            SentinelProjectType spt = e.Obj;
            if (spt != null)
            {
                var ce = spt.ClientExt.Get();
                if (ce != null)
                {
                    var tools = ce.Tools.Get();
                    if (tools != null)
                    {
                        foreach (XToolType xTool in tools)
                        {
                            if (e.ChangeType == ChangeTypes.removed)
                                toolPanel.RemoveTool(xTool.Name);
                            else if (e.ChangeType == ChangeTypes.added)
                            {
                                // Each added tool gets its own runtime context.
                                RuntimeTool tool = xTool.CreateTool(GetRuntimeContext());
                                toolPanel.AddTool(tool);
                                CallToolUserChanged(tool);
                                CallToolPatientChanged(tool);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the patient now, on the calling thread, and runs the tool call on the tool thread,
        /// so the tool gets the value that was current when the change happened.
        /// </summary>
        private void CallToolPatientChanged(IPatientAware tool)
        {
            String cpr = usersContext.CurrentPatient;
            toolPanel.DoInToolThread(() => tool.PatientChanged(cpr));                     
        }

        /// <summary>
        /// Snapshots the user the same way; a null user is passed on as null ydernr and null
        /// initialer.
        /// </summary>
        private void CallToolUserChanged(IUserAware tool)
        {
            User user = usersContext.CurrentUser;
            toolPanel.DoInToolThread(() =>
            {
                String ydernr = user != null ? user.Ydernr : null;
                String initialer = user != null ? user.Init : null;
                tool.UserChanged(ydernr, initialer);
            });
        }

        /// <summary>
        /// After telling the tools, asks the server for the new user's projects; the answer comes
        /// back later as a projects message in gui_reply.
        /// </summary>
        void logins_CurrentUserChanged(object sender, EventArgs e)
        {
            foreach (IUserAware tool in toolPanel.Tools.OfType<IUserAware>())
                CallToolUserChanged(tool);
            User user = usersContext.CurrentUser;
            if (user != null)            
                getProjects(user.Ydernr, user.Init);            
            
        }

        /// <summary>
        /// Sikre at dette remoteobject fungerer 'evigt'
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // In .NET remoting an initial lease time of zero means an infinite lease, so this
            // object is never disconnected because its lease expired. The value is set only while
            // the lease is in its Initial state, the only state in which it may be changed.
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.Zero;
            }
            return lease;
        }

        /// <summary>
        /// Lazy singleton; the lock makes concurrent first calls share one instance.
        /// </summary>
        public static Client getInstance()
        {
            lock (synchRoot)
            {
                if (singleton == null)
                {
                    singleton = new Client();
                }
                return singleton;
            }
        }

        /// <summary>
        /// Entry point the host calls once. It sets up properties and logging, then either searches
        /// the network for a server, when no host is configured, or starts connecting. Any
        /// exception sets comError and shows a popup; clicking the popup exits the client.
        /// </summary>
        public void Start(ISentinelAppContext appContext)
        {
            try
            {
                // Kept for ClientStarted, StartExit and the blink calls.
                this.appContext = appContext;

                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                // Properties come in layers. The machine registry goes under LocalMachineProps and
                // the user registry under LocalProps. The default layer is a .properties file
                // beside the executable, unless UseLocalUserProps in the user layer is 1; then the
                // user registry layer also serves as the default.
                IProperties regprops = new RegistryProperties(Microsoft.Win32.Registry.LocalMachine, @"Software\Sentinel");
                Props.SetProps(LocalMachineProps, regprops);
                regprops = new RegistryProperties(Microsoft.Win32.Registry.CurrentUser, @"Software\Sentinel");
                Props.SetProps(LocalProps, regprops);
                if (Props.GetStr(Client.LocalProps, "UseLocalUserProps", "0") != "1")
                {
                    regprops = new FileProperties(Path.ChangeExtension(thisExe.Location, ".properties"));  
                }                
                Props.SetProps(regprops);                

                Props.Invokable=this.serverJobs;

                //dedault file   
                FileLog log;
                // A LogFile property overrides the default log path, which is the executable path
                // with .log. Each line is prefixed with the session id in brackets, e.g. [2].
                if (Props.GetStr("LogFile", "") != "")
                    log = new FileLog(Props.GetStr("LogFile", ""));
                else
                    log = new FileLog(Path.ChangeExtension(thisExe.Location, ".log"));
                log.LogId = "[" + dk.dalvilix.Util.ProcessUtil.getSessionId() + "] ";
                dk.welvelio.Log.Logs.setLog(log);

                Logs.doTryLog("Starter Sentinel klienten ver " + thisExe.GetName().Version, LogSeverity.Information);

                // The sender must exist before the identifier is built, because the Guid token
                // comes from its unique id.
                CreateOrRefreshSender();
                SetOrUpdateClientIdentifier();
                keepAliveTimeout = Props.GetInt(Constants.keepAliveTimeoutPropName, Constants.defaultKeepAliveTimeout);      

                //test om into på sentinelserver 
                server = Props.GetStr(Constants.localServerHostPropName, "");
                // With no host configured, the last used ydernr steers the broadcast search.
                // FindServersSuccess later stores the chosen host and calls StartConnecting.
                if (server.Length == 0)
                {
                    String ydernrSidste = Props.GetStr(Constants.usedYdernrPropName, "");
                    FindLocalServer(ydernrSidste);
                }
                else StartConnecting();
            }
            catch (Exception e2)
            {
                clientStatus.Value=Constants.comError;
                clientStatusText = "Alvorlig fejl i opstart af Sentinel klient: " + e2.ToString();
                Logs.doTryLog("Alvorlig fejl i opstart af klient: " + e2.ToString(), LogSeverity.Error);

                dk.dalvilix.Status.StatusPopup.ShowError(
                    "Alvorlig fejl i opstart af Sentinel klient",
                    e2.ToString() + "   KLIK på besked for at STOPPE klient.....",
                    0, new EventHandler(OnFatalErrorClick));

            }
           
        }

        /// <summary>
        /// Creates the AsyncReply once. Later calls give it a new proxy but restore its previous
        /// unique id, so the identifier's Guid token stays the same across reconnects.
        /// </summary>
        private void CreateOrRefreshSender()
        {
            if (sender == null)
            {
                sender = new AsyncReply(new AsyncReplyProxy(this));
            }
            else
            {
                String UID = sender.getUniqueId();
                sender.setAsyncReply(new AsyncReplyProxy(this));
                sender.setUniqueId(UID);
            }

        }

        /// <summary>
        /// Fills the ClientIdentifier template by plain text replacement of the tokens MachineName,
        /// SessionId, Guid, Random and IPAddress. For example, the template MachineName_SessionId
        /// on machine PC1 in session 2 gives PC1_2. IPAddress stays literal until clientIPAddress
        /// is known, and Random gives a new value on every call. The result is also set as the
        /// sender's identifier.
        /// </summary>
        private void SetOrUpdateClientIdentifier()
        {
            ThisClientIdentifier = Props.GetStr(Constants.ClientIdentifierPropName, Constants.defaultClientIdentifier);
             ThisClientIdentifier = ThisClientIdentifier.Replace("MachineName", System.Environment.MachineName);
            ThisClientIdentifier = ThisClientIdentifier.Replace("SessionId", dk.dalvilix.Util.ProcessUtil.getSessionId().ToString());
            ThisClientIdentifier = ThisClientIdentifier.Replace("Guid", sender.getUniqueId().ToString());
            ThisClientIdentifier = ThisClientIdentifier.Replace("Random", new Random().NextDouble().ToString());
            if (clientIPAddress != null)
            {
                ThisClientIdentifier = ThisClientIdentifier.Replace("IPAddress", clientIPAddress.ToString());
            }
            sender.setSenderIdentifier(ThisClientIdentifier);
        }

        /// <summary>
        /// Queues a connect on inJobs at high priority. Only one request can wait at a time; if one
        /// is already waiting, this call does nothing. The waiting job sets CancelConnecting so a
        /// running attempt stops at its next check, and polls once a second until that attempt
        /// ends. It then claims AnyConnecting, clears the cancel flag and connects. A burst of
        /// network events therefore ends in one fresh attempt.
        /// </summary>
        public void StartConnecting(Boolean isreconnect = false)
        {
            if (AnyWaitingConnecting.TrySet(true))
            {
                CancelConnecting.Value = true;
                inJobs.AsyncExec<Boolean>(() =>
                {
                    try
                    {
                        try
                        {
                            // Keeps asking the running attempt to cancel until it releases
                            // AnyConnecting; ShouldStop ends the wait at shutdown.
                            while (!ShouldStop.Value && AnyConnecting.Value)
                            {
                                CancelConnecting.Value = true;
                                Thread.Sleep(1000);
                            }
                        }
                        finally
                        {
                            // Released before connecting, so an event that arrives during this
                            // attempt can queue the next one.
                            AnyWaitingConnecting.Value = false;
                        }

                        // TrySet fails if another attempt got in first; this job then simply ends.
                        if (!ShouldStop.Value && AnyConnecting.TrySet(true))
                        {
                            try
                            {
                                CancelConnecting.Value = false;
                                in_StartConneting(CancelConnecting, isreconnect);
                            }
                            finally
                            {
                                AnyConnecting.Value = false;
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        // Exceptions that escape in_StartConneting are reported the same way as in
                        // Start.
                        clientStatus.Value = Constants.comError;
                        clientStatusText = "Alvorlig fejl i opstart af Sentinel klient: " + e2.ToString();
                        Logs.doTryLog("Alvorlig fejl i opstart af klient: " + e2.ToString(), LogSeverity.Error);
                        dk.dalvilix.Status.StatusPopup.ShowError(
                            "Alvorlig fejl i opstart af Sentinel klient",
                            e2.ToString() + "   KLIK på besked for at STOPPE klient.....",
                            0, new EventHandler(OnFatalErrorClick));
                    }
                    return true;
                }, ServerJobPriority.High);
            }
        }

        /// <summary>
        /// Makes one connect attempt, checking cancel between the slow steps; a cancelled attempt
        /// returns without changing the status further. The finally block tells the host through
        /// ClientStarted, on the GUI thread, on every path including early returns. It passes true
        /// only after a successful registration.
        /// </summary>
        public void in_StartConneting(ThreadSafeBool cancel, Boolean isreconnect)
        {
            bool rv = false;
            try
            {               
                clientStatus.Value = Constants.comConnecting;
                clientStatusText = "Etablerer forbindelse til server";
                // Checked before the slow network and firewall steps.
                if (cancel.Value)
                    return;
                server = Props.GetStr(Constants.localServerHostPropName, "");

                //lav en net-changed liste
                StartNetworkListener();

                //Aabn potentielle huller i firewallen, ved at registrere eget program og sentinelklienten der
                SetFirewallRules();

                // Each session uses a pair of ports, so maxSessions sets how many pairs are tried.
                // For example, base port P with 3 sessions gives P, P+2 and P+4 as listen ports.
                int maxSessions = Props.GetInt(Constants.MaxClientSessionsPropName, 1);
                OpenOrRefreshListenChannels(maxSessions);
                // Built again after opening the channels, because clientIPAddress may have changed
                // and it fills the IPAddress token.
                SetOrUpdateClientIdentifier();
                // The message gives the first and last candidate ports, P to P+2*(maxSessions-1).
                if (listens == false)
                    throw new Exception("Kunne ikke lytte på nogle af portene " + ReadClientPort() + "-" + (ReadClientPort() + 2 * (maxSessions - 1)));


                // Registers JournalInterface as a singleton service reachable through the open
                // channels.
                RegisterRemoting();

                // When the host equals the default name, compared without case, it is replaced by
                // the client's own chosen address. The server can then run on another machine
                // reached through that interface.
                server = Props.GetStr(Constants.localServerHostPropName, Constants.defaultLocalServerHost);
                if (server.ToLower().Equals(Constants.defaultLocalServerHost.ToLower()) && clientIPAddress != null && clientIPAddress.ToString().Length > 0)
                {
                    server = clientIPAddress.ToString(); //Nu skal SentinelServeren og SentinelKlienten ikke nødvendigvis være på samme maskine
                }
                serverport = Props.GetInt(Constants.localServerPortPropName, Constants.defaultLocalServerPort);
                // Socket mode is turned on only by an exact match with Constants.selectYes.
                String uses = Props.GetStr(Constants.UseSocketConnectionName, Constants.defaultUseSocketConnection);
                useSocket = false;
                if (String.Equals(uses, Constants.selectYes))
                    useSocket = true;

                // Checked again before the registration loop, which can take a long time.
                if (cancel.Value)
                    return;

                // Blocks and retries until registration ends; see CreateConnectionToServer.
                int replyCode = CreateConnectionToServer(cancel, isreconnect);

                // Cleared before the cancel check, so a cancelled attempt never counts as
                // registered.
                clientRegistered = false;
                if (cancel.Value)
                    return;

                // Not registered sets ComErrorNotReg. comOK runs the update check, attaches the
                // remote log and properties, and sets checkComChecking. On a reconnect, any other
                // code only sets an error status, without a popup. On a first connect, comError
                // gives one fatal popup, and any other server code gives a popup saying the server
                // cannot see the client.
                if (replyCode == Constants.ComErrorNotReg)
                {
                    clientStatus.Value = Constants.ComErrorNotReg;
                    clientStatusText = "Sentinelklienten er ikke registreret i serveren";
                }
                else
                    if (replyCode == Constants.comOK)
                    {
                        // A new Update is made for each successful registration; UpdateSentinel
                        // reuses it later.
                        update = new Update(this);
                        update.UpdateSentinel();

                        clientRegistered = true;
                        // rlsi is known to work at this point, so the server's log and properties
                        // are attached as the Remote layer.
                        CreateRemoteLogAndProperties();

                        clientStatus.Value = Constants.checkComChecking;
                        clientStatusText = "Sentinelklienten er startet";
                        dk.dalvilix.Status.StatusPopup.ShowInformation("Information", "Sentinelklienten er startet" );
                        Logs.doTryLog("Klienten " + ThisClientIdentifier + " er startet og lytter paa port " + clientport, LogSeverity.Information);
                        rv = true;
                    }
                    else
                        if (isreconnect)
                        {
                            clientStatus.Value = Constants.comError;
                            clientStatusText = "Kan ikke kommunikere med Lokal Server";
                        }
                        else if (replyCode == Constants.comError)
                        {
                            clientStatus.Value = Constants.comError;
                            clientStatusText = "Kan ikke kommunikere med Lokal Server";
                            Logs.doTryLog("Kan ikke kommunikere med Lokal Server", LogSeverity.Error);
                            dk.dalvilix.Status.StatusPopup.ShowError(
                                "Alvorlig fejl i opstart af Sentinel klient",
                                "Kan ikke kommunikere med Lokal Server. KLIK på besked for at STOPPE klient.....", 0, new EventHandler(OnFatalErrorClick));
                        }
                        else
                        {
                            clientStatus.Value = Constants.comErrorToClient;
                            clientStatusText = "Lokal Server kan ikke se Sentinel klient";
                            Logs.doTryLog("Lokal Server kan ikke se klient", LogSeverity.Error);
                            dk.dalvilix.Status.StatusPopup.ShowError(
                                "Alvorlig fejl i opstart af Sentinel klient",
                                "Lokal Server kan ikke se klient. Kan skyldes Firewall opsætning, netværksproblemer eller andet. KLIK på besked for at STOPPE klient.....", 0, new EventHandler(OnFatalErrorClick));
                        }


                //gem evt. opdateret info om varigere LocalProps i de properties, som dannes fresh naar programmet startes.
                String LogInterfaceCallsFilter = Props.GetStr(Constants.LogInterfaceCallsPropName, Constants.defaultLogInterfaceCalls);
                int RepInterfCalls = Props.GetInt("RepeatInterfaceCalls", Constants.defaultRepeatInterfaceCalls);
                String LogInterfDuration = Props.GetStr(Constants.LogInterfaceCallsDurationPropName,"0");

                // Copies the effective logging settings and the open port into the user registry
                // layer. The port goes under a per-session key so other processes in the same
                // session can find this client.
                Props.Add(Client.LocalProps, Constants.LogInterfaceCallsPropName, LogInterfaceCallsFilter);
                Props.Add(Client.LocalProps, "RepeatInterfaceCalls", RepInterfCalls);
                Props.Add(Client.LocalProps, Constants.LogInterfaceCallsDurationPropName, LogInterfDuration);
                Props.Add(Client.LocalProps, getClientOpenPortPropName(), clientport);
                try
                {
                    // When SupportCrossClientCons is 1, the same values also go to the machine
                    // layer under the plain key; otherwise the machine key is removed. Registry
                    // failures here only log a warning.
                    if (Props.GetInt(Constants.SupportCrossClientConsPropName, 0) == 1)
                    {
                        Props.Add(Client.LocalMachineProps, Constants.clientOpenPortPropName, clientport);
                        Props.Add(Client.LocalMachineProps, Constants.LogInterfaceCallsPropName, LogInterfaceCallsFilter);
                        Props.Add(Client.LocalMachineProps, "RepeatInterfaceCalls", RepInterfCalls);
                        Props.Add(Client.LocalMachineProps, Constants.LogInterfaceCallsDurationPropName, LogInterfDuration);
                    }
                    else
                        Props.Remove(Client.LocalMachineProps, Constants.clientOpenPortPropName);
                }
                catch
                {
                    Logs.doTryLog("Kan ikke registrere/afregistrere port i LocalMachine", LogSeverity.Warning);
                }
                Logs.SetMinSeverity(Props.GetStr(Constants.MinLogSeverityPropName, Constants.DefaultMinLogSeverity));

            }
            catch (Exception e2)
            {
                // Any exception, including a failure to listen, sets comError and shows the exit
                // popup; the finally block still reports false to the host.
                clientStatus.Value=Constants.comError;
                clientStatusText = "Alvorlig fejl i opstart af Sentinel klient: " + e2.ToString();
                Logs.doTryLog("Alvorlig fejl i opstart af klient: " + e2.ToString(), LogSeverity.Error);
                dk.dalvilix.Status.StatusPopup.ShowError(
                    "Alvorlig fejl i opstart af Sentinel klient",
                    e2.ToString() + "   KLIK på besked for at STOPPE klient.....",
                    0, new EventHandler(OnFatalErrorClick));


            }
            finally
            {
                // Posted without waiting, so the host learns the outcome on its own thread.
                GuiJobs.AsyncExec(new System.Action(() => { appContext.ClientStarted(rv); }), false);
            }

        }

        /// <summary>
        /// Process-wide flag; together with the lock it makes the JournalInterface registration
        /// happen once, however many connect attempts run.
        /// </summary>
        static volatile bool remotingRegistered=false;
        private static void RegisterRemoting()
        {
            lock (typeof(Client))
            {
                if (!remotingRegistered)
                {
                    RemotingConfiguration.ApplicationName = "SentinelClient";
                    // Registered as a well-known singleton, so all journal calls reach one
                    // server-side instance.
                    RemotingConfiguration.RegisterWellKnownServiceType(typeof(JournalInterface), "JournalInterface", WellKnownObjectMode.Singleton);
                    remotingRegistered = true;
                }
            }
        }

        /// <summary>
        /// Adds inbound and outbound allow rules for this executable. Firewall errors only log a
        /// warning, so connecting continues.
        /// </summary>
        private static void SetFirewallRules()
        {
            try
            {
                String file;
                file = Assembly.GetExecutingAssembly().Location;
                dk.Sentinel.Firewall.Firewall.FWRule(file, NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN, NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW, true);
                dk.Sentinel.Firewall.Firewall.FWRule(file, NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT, NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW, true);                
            }
            catch (Exception e)
            {
                dk.welvelio.Log.Logs.doLog("kan ikke opdatere firewall regler " + e.Message, LogSeverity.Warning);
            }
        }

        /// <summary>
        /// Closes all channels, then first tries to reopen the previous port if it lies between the
        /// base port and base plus 2*maxSessions, so a reconnect keeps its port. Otherwise, or if
        /// that fails, it walks base, base+2 and so on, stopping at the first port where both
        /// channels open. Each failure closes whatever was half opened. The sender is refreshed
        /// afterwards because the channels changed.
        /// </summary>
        private void OpenOrRefreshListenChannels(int maxSessions)
        {
            CloseListenChannels();
            Int32 minClientPort = ReadClientPort();
            Int32 maxClientPort = minClientPort + 2 * maxSessions;
            if (minClientPort <= clientport && clientport <= maxClientPort)
            {
                try
                {
                    OpenListenChannels();
                }
                catch (Exception)
                {
                    CloseListenChannels();
                }
            }

            //Find den første ledige port fra minClientPort til maxClientPort
            for (int cc = 0; cc < maxSessions && listens == false; cc++)
            {
                try
                {
                    clientport = minClientPort + 2*cc;
                    OpenListenChannels();
                }
                catch (Exception)
                {
                    CloseListenChannels();
                }
            }

            CreateOrRefreshSender();

        }

        /// <summary>
        /// Opens the two channels of one slot. When both range properties are at their default, the
        /// address is the best local interface toward server. Otherwise, or when that lookup fails
        /// or returns null, an address from the configured range is used. listens becomes true only
        /// after both channels are registered; a throw leaves the cleanup to the caller.
        /// </summary>
        private void OpenListenChannels()
        {
            // Both range properties default to defaultIpAddr; only in that case is the
            // best-interface lookup tried.
            string minIpAddr = Props.GetStr(Constants.minIpAddrPropName, Constants.defaultIpAddr);
            string maxIpAddr = Props.GetStr(Constants.maxIpAddrPropName, Constants.defaultIpAddr);

            if (MULTIchannels == null)
                MULTIchannels = new Dictionary<IPAddress, HttpChannel>();

            clientIPAddress = null;

            try
            {
                if (minIpAddr == Constants.defaultIpAddr && maxIpAddr == Constants.defaultIpAddr)
                {
                    clientIPAddress = dk.dalvilix.Util.IPAddressUtil.GetLocalAddressForBestInterfaceTo(server, false);
                    if (clientIPAddress == null)
                        Logs.doTryLog("GetLocalAddresForBestInterfaceTo(\"" + server + "\") returned null", LogSeverity.Warning);
                }
            }
            catch (Exception e1)
            {
                Logs.doTryLog("Fejl i GetLocalAddresForBestInterfaceTo(\"" + server + "\") " + e1.ToString(), LogSeverity.Error);
            }

            if (clientIPAddress == null)
                clientIPAddress = IPAddressUtil.getLocalIPAddress(minIpAddr, maxIpAddr, ALLOWIPV6);

            /****************
             * Lokalt listen channel potr minus een
             */

            HttpChannel MULTIchannel_loc = ChannelUtil.createHttpSoapChannel(null, clientport - 1, clientIPAddress != null ? clientIPAddress.ToString() : null, false, null);
            // Registered before the loopback channel. If the second registration fails, the
            // caller's CloseListenChannels removes this one as well.
            ChannelServices.RegisterChannel(MULTIchannel_loc, false);
            // Loopback is used as the key when no address was found, because a dictionary key
            // cannot be null.
            MULTIchannels.Add(clientIPAddress ?? IPAddress.Parse("127.0.0.1"), MULTIchannel_loc);

            Logs.doTryLog(string.Format("Klient anvender ipAdresse {0} og lytter paa port {1}", clientIPAddress, clientport - 1), LogSeverity.Information);


            /***************++
             * Lokalt listen channel med normal port 
             */
            channel2 = ChannelUtil.createHttpSoapChannel("http2", clientport, "127.0.0.1", false, null);
            ChannelServices.RegisterChannel(channel2, false);
            listens = true;

            

            
        }

        /// <summary>
        /// Stops and unregisters every channel and forgets them, so OpenListenChannels can register
        /// again on the same ports.
        /// </summary>
        private void CloseListenChannels()
        {
            if (MULTIchannels != null)
            {
                foreach (KeyValuePair<IPAddress, HttpChannel> kv in MULTIchannels)
                {
                    HttpChannel channel = kv.Value;
                    // Stops listening before the channel is unregistered.
                    channel.StopListening(channel);
                    Logs.doTryLog("Afregistrerer channel" + channel.ChannelName, LogSeverity.Debug);
                    ChannelServices.UnregisterChannel(channel);
                }
                MULTIchannels = null;
            }

            if (channel2 != null)
                ChannelServices.UnregisterChannel(channel2);
            channel2 = null;
            listens = false;
        }

        /// <summary>
        /// Repeats the update check with the Update created at the last successful registration;
        /// does nothing before that.
        /// </summary>
        public void UpdateSentinel()
        {
            if (update != null)
                update.UpdateSentinel();
        }

        /// <summary>
        /// Base listen port; FindLocalServer passes it minus one to the broadcast search.
        /// </summary>
        static Int32 ReadClientPort()
        {
            return Props.GetInt(Constants.clientPortPropName, Constants.defaultClientPort);
        }

        /// <summary>
        /// Per-session property key; for example, session 3 gives clientOpenPortPropName followed
        /// by _3, so clients in different sessions store separate ports.
        /// </summary>
        static String getClientOpenPortPropName()
        {
            return Constants.clientOpenPortPropName + "_" + dk.dalvilix.Util.ProcessUtil.getSessionId();
        }

        /// <summary>
        /// aabner forbindelsen til den lokale server updaterer klient-status lopende. 
        /// sentinelklientens kaldbare rmi-interface skal vaere aktiveret forførst.
        /// </summary>
        private int CreateConnectionToServer(ThreadSafeBool cancel, Boolean isreconnect)
        {
            // First-connect attempts are limited to clientConnectTimeout seconds. Reconnects have
            // no limit and keep trying until success, cancel or shutdown.
            Int32? clientConnectTimeout = isreconnect ? null : (Int32?)Props.GetInt(Constants.clientConnectTimeoutPropName, Constants.defaultClientConnectTimeout);
            Int32 replyCode = Constants.comError;

            // Hides the administration window first and waits until it is gone, because the retry
            // loop below also stops whenever that window is visible.
            while (!ShouldStop.Value && ClientAdminstration.IsVisible())
            {
                try
                {
                    ClientAdminstration.DoHide();
                }
                catch (Exception) { }
                Thread.Sleep(1000);
            }
                        
            CreateOrRefreshRLSI();

            // comOK ends the retry loop by setting stopAt to MinValue, and comError waits and
            // tries again. Any other code stops a first attempt with that code and ends a
            // reconnect with comError; cancel returns comAbort. With a limit, the wait shrinks to
            // the time left, e.g. 2 seconds left gives a 2 second wait and the popup shows 0min
            // 2sek.
            int waittime = 3; //sekunder
            DateTime? stopAt = clientConnectTimeout == null ? (DateTime?)null : DateTime.Now.AddSeconds(clientConnectTimeout.Value);
            while (!ShouldStop.Value && (stopAt == null || DateTime.Now < stopAt) && !ClientAdminstration.IsVisible())
            {
                if (cancel.Value)
                    return Constants.comAbort;
                // The proxy is created again if an earlier attempt left it null.
                if (rlsi == null)
                    CreateOrRefreshRLSI();
                if (rlsi != null)
                    replyCode = RegisterClient();
                if (cancel.Value)
                    return Constants.comAbort;


                if (replyCode == Constants.comOK)
                {
                    // MinValue lies in the past, so the loop condition fails and the loop ends.
                    stopAt = DateTime.MinValue; /* vi er igang. stop */
                }
                else if (replyCode == Constants.comError)
                {
                    if (stopAt != null)
                    {
                        // The time left is clamped at zero, so the wait can be zero but never
                        // negative.
                        TimeSpan timeleft = stopAt.Value - DateTime.Now;
                        if (timeleft.TotalSeconds < 0)
                            timeleft = TimeSpan.Zero;
                        clientStatusText = "Kan ikke kontakte Lokal Server, prøver fortsat";
                        dk.dalvilix.Status.StatusPopup.ShowInformation("Information", "Kan ikke kontakte lokal server, prøver fortsat i " + String.Format("{0}min {1}sek", (Int32)timeleft.TotalMinutes, (Int32)timeleft.Seconds));

                        if (waittime > timeleft.TotalSeconds)
                            waittime = (Int32)timeleft.TotalSeconds;
                    }
                    else
                    {
                        dk.dalvilix.Status.StatusPopup.ShowInformation("Information", "Prøver at genskabe forbindelse til server") ;
                    }
                    // Processes pending window messages of the current thread before sleeping.
                    Application.DoEvents();
                    Thread.Sleep(waittime * 1000);
                }
                else
                {
                    if (clientConnectTimeout == null)
                        return Constants.comError;
                    else
                        stopAt = DateTime.MinValue; /* stop pga fejl */
                }

            }

            // Without comOK before the limit, shutdown or the window appearing, the last code is
            // returned; it is comError when no registration was ever tried.
            return replyCode; //exit normally

        }


        /// <summary>
        /// laver et remote-interface ind i serveren. 
        /// </summary>
        private IServerInterface CreateOrRefreshRLSI()
        {
            // In socket mode the port defaults to serverport+10 (e.g. 5000 gives 5010) and the
            // endpoint is the host's first resolved address. One RemotingClient is kept and only
            // pointed at the new endpoint on later calls. HTTP mode builds the remoting URL from
            // server, serverport, the app name and the object name. Activator.GetObject only
            // creates a proxy without contacting the server, so errors show up at the first call.
            if (useSocket)
            {
                Int32 port = Props.GetInt(Constants.localServerNewSocketPortPropName, serverport + 10);
                IPAddress ipaddress = dk.dalvilix.Util.IPAddressUtil.GetServerIPAddresses(server, false).FirstOrDefault();
                IPEndPoint remEP = new IPEndPoint(ipaddress, port);

                if (remotingClient == null)
                {
                    remotingClient = new RemotingClient(remEP, this);
                    remotingClient.Binder = new ClientRemotingSerializationBinder();
                    remotingClient.Start();
                }
                else
                {
                    remotingClient.RemoteEndPoint = remEP;
                }

                rlsi = (IServerInterface)remotingClient.GetObject(typeof(IServerInterface), remoting_rlsi_classname, 10000, false);
                Logs.doTryLog("Client: NewSocketCommunicationClient startet. kommunikerer med ipAdresse " + ipaddress.ToString() + " port " + port, LogSeverity.Information);
            }
            else
            {
                string aurl = "http://" + server + ":" + serverport + "/" + remoting_appname + "/" + remoting_rlsi_classname;
                rlsi = (IServerInterface)Activator.GetObject(typeof(IServerInterface), aurl);
            }

            return rlsi;
        }


        /// <summary>
        /// Runs CreateRemoteLogAndProperties on inJobs, for callers that must not block.
        /// </summary>
        public void CreateRemoteLogAndPropertiesAsync()
        {
            inJobs.AsyncExec(() => {
                CreateRemoteLogAndProperties();
            });
        }

        /// <summary>
        /// Both calls go to the server through rlsi, so this throws when the server cannot be
        /// reached; callers run it only after a successful Register.
        /// </summary>
        private void CreateRemoteLogAndProperties()
        {
            ILog iserverlog = rlsi.getLog();
            Logs.setLog("Remote", iserverlog);
            Logs.doTryLog("Remote", "Sentinel Klienten " + ThisClientIdentifier + " har etableret Remotelog.", LogSeverity.Information);

            IProperties iserverprops = rlsi.getProperties();
            Props.SetProps("Remote", iserverprops);
            Logs.doTryLog("Remote", "Sentinel Klienten " + ThisClientIdentifier + " har etableret Remoteproperties.", LogSeverity.Information);
        }

        /// <summary>
        /// Sends Register with the identifier, the assembly version and a flag accepting zipped
        /// base64 replies, at high priority. A failure gives 1 instead of an exception. The call
        /// blocks until the serverJobs queue has run it.
        /// </summary>
        private int RegisterClient()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            XmlDocument request = ComUtil.makeSimpleCommand("Register", new string[] { "ClientIdentifier", "version", "AcceptsZippedBase64" }, 
                new object[] { ThisClientIdentifier, version.ToString(), true });
            int returnvalue = rlsiSendCommand<Int32>(request.OuterXml, ServerJobPriority.High, false, 1).Result;

            return returnvalue;
        }

        /// <summary>
        /// Click handler of the fatal-error popups: asks the host to exit.
        /// </summary>
        void OnFatalErrorClick(object sender, EventArgs e)
        {
            appContext.StartExit();
        }

        /// <summary>
        /// Click handler of the waiting-registrations popup; its MapEventArgs carry ydernr,
        /// initialer and cpr.
        /// </summary>
        void OnAdministrer(object sender, EventArgs e)
        {
            IDictionary args = ((MapEventArgs)e).args;
            administrer2(null, args["ydernr"].ToString(), args["initialer"].ToString(), args["cpr"].ToString());
            dk.dalvilix.Status.StatusPopup.HideStatus();
        }

        public void closing()
        {
            gui_shutdown();
        }

        /// <summary>
        /// The body runs once; the lock and TrySet make later calls return at once. It detaches
        /// network events, sends Unregister without waiting and removes the stored port keys. It
        /// then gives each queue up to 3 seconds to finish, disposes it, closes the socket client
        /// and drops the tool panel. Exceptions are swallowed so shutdown always reaches the final
        /// log line.
        /// </summary>
        public void gui_shutdown()
        {
            lock (ShouldStop)
            {
                if (ShouldStop.TrySet(true))
                {
                    try
                    {
                        Logs.doTryLog("Lukker Sentinel klienten", LogSeverity.Information);

                        CloseNetworkListener();
                        if (clientRegistered)
                        {
                            // Queued on serverJobs, which is drained below, so the Unregister gets
                            // its chance to go out before that queue is disposed.
                            rlsiSendCommand<Int32>("<Unregister/>", ServerJobPriority.High, false, 1);
                            clientRegistered = false;
                        }

                        // Removes the per-session port key and, where the registry allows it, the
                        // machine-wide key.
                        if (listens)
                        {
                            //slet den registrerede port
                            Props.Remove(Client.LocalProps, getClientOpenPortPropName());
                            try
                            {
                                Props.Remove(Client.LocalMachineProps, Constants.clientOpenPortPropName);
                            }
                            catch
                            {
                                Logs.doTryLog("Kan ikke fjerne registrering af port i LocalMachine", LogSeverity.Warning);
                            }
                            listens = false;
                        }

                        // inJobs is drained first, since its jobs may still be posting to
                        // serverJobs.
                        inJobs.AllDone.WaitOne(3000);
                        inJobs.Dispose(1000);

                        serverJobs.AllDone.WaitOne(3000);
                        serverJobs.Dispose(1000);

                        //luk kommunikationslag helvejs
                        if (useSocket && remotingClient != null)
                        {
                            try
                            {
                                remotingClient.Dispose();
                            }
                            catch (Exception e)
                            {
                                Logs.doTryLog("Client: Exception i nedlukning af NewSocketCommunicationClient " + e.ToString(), LogSeverity.Error);
                            }
                            finally
                            {
                                remotingClient = null;
                                Logs.doTryLog("Client: NewSocketCommunicationClient er lukket ned", LogSeverity.Information);
                                                               
                            }
                        }

                        GuiJobs.Enabled = false;
                        toolPanel.Dispose();
                        toolPanel = null;
                        usersContext = null;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Logs.doTryLog("Sentinel klienten er lukket", LogSeverity.Information);
                    }

                }
            }
        } 

        /// <summary>
        /// NetworkChange events are static, so the lock and flag keep a single subscription. Each
        /// event triggers StartConnecting in reconnect mode.
        /// </summary>
        private void StartNetworkListener()
        {

            try
            {
                lock (typeof(NetworkChange))
                {
                    if (!Networklistenerattached)
                    {
                        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
                        Networklistenerattached = true;

                    }
                }

            }
            catch (Exception e)
            {
                Logs.doTryLog("Kan ikke lytte på netværkændringer :" + e.Message, LogSeverity.Error);
            }
        }

        /// <summary>
        /// Detaches the same handlers, so a closed client no longer reconnects on network changes.
        /// </summary>
        private void CloseNetworkListener()
        {
            try
            {
                lock (typeof(NetworkChange))
                {
                    if (Networklistenerattached)
                    {
                        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                        NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                        Networklistenerattached = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logs.doTryLog("Kan ikke lytte på netværkændringer :" + e.Message, LogSeverity.Error);
            }

        }

        /// <summary>
        /// Reconnect mode: no time limit and no fatal popup on failure.
        /// </summary>
        void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            Logs.doTryLog("NetworkAvailabilityChanged", LogSeverity.Debug);
            StartConnecting(true);
        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            Logs.doTryLog("NetworkAddressChanged", LogSeverity.Debug);
            StartConnecting(true);
        }

 


        /// <summary>
        /// Sends at high priority and blocks for the parsed reply. On failure the reply is
        /// failResult, a Result document with value 1.
        /// </summary>
        internal XmlDocument rlsiSendCommandXml(String xml)
        {
            return rlsiSendCommandXml(xml, ServerJobPriority.High,false, failResult).Result;
        }

        /// <summary>
        /// Built once and shared by every failing rlsiSendCommandXml call.
        /// </summary>
        static XmlDocument failResult = ComUtil.makeSimpleCommand("Result", new string[] { "value" }, new object[] { 1 });

        /// <summary>
        /// Blocking send that returns 1 on failure.
        /// </summary>
        object rlsiSendCommand(String xml)
        {
            return rlsiSendCommand<Object>(xml, ServerJobPriority.High, false, 1).Result;
        }

        /// <summary>
        /// Maps the raw string reply by unzipping it and parsing it as XML. errorvalue travels as
        /// its XML text, so a failure result goes through the same mapping.
        /// </summary>
        IAsyncRes<XmlDocument> rlsiSendCommandXml(String xml, ServerJobPriority priority, Boolean throwException, XmlDocument errorvalue)
        {         
            return new dk.dalvilix.Job.AsyncResMap<string,XmlDocument>(rlsiSendCommand<String>(xml, priority,throwException,errorvalue.OuterXml), (String s) =>
            {
                s = dk.dalvilix.Util.Zip.FromZippedBase64Command(s);
                
                XmlDocument doc = new XmlDocument();                
                doc.LoadXml(s);
                return doc;
            });
        }

        /// <summary>
        /// Queued on serverJobs. It zips the XML with the 9000 argument, encrypts it, calls
        /// sendCommand with the sender and casts the answer to T. Exceptions are logged, then
        /// either rethrown into the result or replaced by errorvalue.
        /// </summary>
        IAsyncRes<T> rlsiSendCommand<T>(String xml, ServerJobPriority priority, Boolean throwException, T errorvalue)
        {         
            return serverJobs.AsyncExec<T>(() =>
            {
                try
                {
                    // Zip, then encrypt; gui_reply reverses this on incoming messages by
                    // decrypting and then unzipping.
                    xml = dk.dalvilix.Util.Zip.ToZippedBase64Command(xml, 9000);
                    xml = dk.dalvilix.Cryptography.CryptUtils.Encrypt(xml);
                    // The cast goes through object so T can be any type the server returns. A
                    // mismatch throws inside the try and follows the error path.
                    return (T)(Object)rlsi.sendCommand(sender, xml);
                }
                catch (Exception e)
                {
                    Logs.doTryLog("Klient - rlsiSendCommand: " + e.ToString(), LogSeverity.Error);
                    if (throwException)
                        throw;
                    return errorvalue;
                }
            }, priority);
            
        }


        /// <summary>
        /// Post overloads: without an errorvalue they use throwException true and default(T); with
        /// one they use false. Priority defaults to Low.
        /// </summary>
        internal IAsyncRes<T> rlsipostCommand<T>(String xml)
        {
            return rlsipostCommand<T>(xml, ServerJobPriority.Low,true, default(T));
        }

        internal IAsyncRes<T> rlsipostCommand<T>(String xml, T errorvalue)
        {
            return rlsipostCommand<T>(xml, ServerJobPriority.Low,errorvalue);
        }

        internal IAsyncRes<T> rlsipostCommand<T>(String xml, ServerJobPriority priority)
        {
            return rlsipostCommand<T>(xml, priority, true, default(T));
        }

        internal IAsyncRes<T> rlsipostCommand<T>(String xml, ServerJobPriority priority,  T errorvalue)
        {
            return rlsipostCommand<T>(xml, priority, false, errorvalue);
        }

        /// <summary>
        /// Same pipeline as rlsiSendCommand but calls postCommand. Nearly every command in this
        /// class goes through here.
        /// </summary>
        internal IAsyncRes<T> rlsipostCommand<T>(String xml, ServerJobPriority priority,  Boolean throwException, T errorvalue)
        {
           
            return serverJobs.AsyncExec<T>(() =>
            {
                try
                {                    
                    xml = dk.dalvilix.Util.Zip.ToZippedBase64Command(xml, 9000);
                    xml = dk.dalvilix.Cryptography.CryptUtils.Encrypt(xml);
                    return (T)(Object)rlsi.postCommand(sender, xml);
                }

                catch (Exception e)
                {
                    Logs.doTryLog("Klient - rlsipostCommand: " + e.ToString(), LogSeverity.Error);
                    if (throwException)
                        throw;
                    return errorvalue;
                }
            },priority);
            
        }

        /// <summary>
        /// Pattern shared by the insert methods. First a population row for cpr is posted through
        /// in_indsaetStamdata. Then an insert is built from parallel column and value arrays, which
        /// must stay aligned by index, marked as on behalf of ClientIdentifier, and posted.
        /// opdateret is always the local current time.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetYdelse(string ClientIdentifier, string lokalid, string ydernr, 
            string initialer, string cpr, string ydelseskode, String ydelsestekst)
        {
            // Posted before the insert, on the same low-priority queue, so it is queued ahead of
            // the data row.
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

               string[] kolonner = new string[]{
                           "opdateret", 
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "cpr",
                           "ydelseskode",
                           "ydelsestekst"};

               Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           cpr,
                           ydelseskode,
                           ydelsestekst};

               XmlDocument doc=ComUtil.makeinsert("Ydelse", kolonner, data, false); 
               ComUtil.setOnBehalfOf(doc,ClientIdentifier);


               String xml = doc.OuterXml;
               return rlsipostCommand<Int32>(xml);
               
        }

        /// <summary>
        /// Only the system name is sent; the key check happens in systemLogin.
        /// </summary>
        private IAsyncRes<Int32> in_systemLogin(String systemname, String systemkey)
        {
            XmlDocument doc = ComUtil.makeSimpleCommand("SystemName", new String[] { "name" }, new Object[] { systemname });
            return rlsipostCommand<Int32>(doc.OuterXml);            
        }
        /// <summary>
        /// Same as in_systemLogin, with the version added.
        /// </summary>
        private IAsyncRes<Int32> in_systemLogin2(String systemname, String systemkey, String systemversion)
        {
            XmlDocument doc = ComUtil.makeSimpleCommand("SystemName", new String[] { "name", "version" }, new Object[] { systemname, systemversion});
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        private IAsyncRes<Int32> in_sletYdelse(string ClientIdentifier, string lokalid)
        {
            string xml = ComUtil.makeSimpleDelete("Ydelse", "lokalid",lokalid).OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        private IAsyncRes<Int32> in_sletMedicin(string ClientIdentifier, string lokalid)
        {
            XmlDocument doc = ComUtil.makeSimpleDelete("Medicin", "lokalid",lokalid);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);
            string xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        /// <summary>
        /// With a ClientIdentifier, the request is forwarded to the server on that client's behalf.
        /// An empty one means the administration window is shown here, on the GUI thread. When
        /// PopupDelay is positive it is shown after that many milliseconds, waited out on a
        /// background worker so inJobs is not held. The local case returns 0.
        /// </summary>
        private IAsyncRes<Int32> in_administrer5(string ClientIdentifier, string ydernr, string initialer, string cpr, string kontekst)
        {
            if (!isEmpty(ClientIdentifier))
            {
                XmlDocument doc = ComUtil.makeSimpleCommand("Adminstrer", new string[] { "ydernr", "initialer", "cpr", "kontekst" }, new object[] { ydernr, initialer, cpr, kontekst });
                ComUtil.setOnBehalfOf(doc, ClientIdentifier);
                String xml = doc.OuterXml;
                return rlsipostCommand<Int32>(xml);
            }
            AdminContext adminContext = ParseAdminContext(kontekst);
            int popupDelayMs = Props.GetInt("PopupDelay", 0);
            if (popupDelayMs > 0)
            {
                System.ComponentModel.BackgroundWorker AccessThread = new System.ComponentModel.BackgroundWorker();
                AccessThread.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate (object asender, System.ComponentModel.DoWorkEventArgs aearg) {
                    Thread.Sleep(TimeSpan.FromMilliseconds(popupDelayMs));                     
                    // The delayed show still goes through GuiJobs, because the worker runs on
                    // another thread.
                    GuiJobs.AsyncExec(new System.Action(() => gui_ShowAdministration5(ydernr, initialer, cpr, adminContext)), false);                    
                });

                AccessThread.RunWorkerAsync();
            }
            else
            {
                GuiJobs.AsyncExec(new System.Action(() => gui_ShowAdministration5(ydernr, initialer, cpr, adminContext)), false);                
            }
            return new ConstantAsyncRes<Int32>(0);
        }

        /// <summary>
        /// Passes ventende as the default value to the parser.
        /// </summary>
        private static AdminContext ParseAdminContext(string kontekst)
        {
            return DivUtil.EnumParse(kontekst, AdminContext.ventende, true);
        }

        private void gui_ShowAdministration5(String ydernr, String initialer, String cpr, AdminContext adminContext)
        {
            ClientAdminstration.show(ydernr, initialer, cpr, adminContext, this);
        }


        private IAsyncRes<Int32> in_indsaetMedicin(string ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, string atckode, string form, string navn, string pakning,
            string dosKode, string dosKort, string dosLang, string indKode, string indikation, int antalPakn, int antalIte)
        {
 		    string xml;

            // Posts the population row first, as every insert does.
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "cpr",
                           "atckode",
                           "form",
                           "navn",
                           "pakning",
                           "dosKode",
                           "dosKort",
                           "dosLang",
                           "indKode",
                           "indikation",
                           "antalPakn",
                           "antalIte"                            
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           cpr,
                           atckode,
                           form,
                           navn,
                           pakning,
                           dosKode,
                           dosKort,
                           dosLang,
                           indKode,
                           indikation,
                           antalPakn,
                           antalIte
                       };

            XmlDocument doc = ComUtil.makeinsert("Medicin", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
            
 		}

        /// <summary>
        /// Logout goes at high priority with error value 1, so it overtakes queued data posts and
        /// never throws.
        /// </summary>
        private IAsyncRes<Int32> in_logUd(String ClientIdentifier, String ydernr, String initialer)
        {
            string xml;

            XmlDocument doc = ComUtil.makeSimpleCommand("LogUd", new string[] { "ydernr", "initialer" }, new Object[] { ydernr, initialer });
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);

            xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml,ServerJobPriority.High,1);
        }

        /// <summary>
        /// Same as in_logUd, with a logindId field added.
        /// </summary>
        private IAsyncRes<Int32> in_logUd2(String ClientIdentifier, String ydernr, String initialer, String logindId)
        {
            string xml;

            XmlDocument doc = ComUtil.makeSimpleCommand("LogUd", new string[] { "ydernr", "initialer", "logindId"}, new Object[] { ydernr, initialer, logindId});
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);

            xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml, ServerJobPriority.High, 1);
        }

        /// <summary>
        /// Lab value row. _operator is sent as a number, and refText goes into the column refTekst.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetAnalyse(string ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, 
            string kode, string kodeansvarlig, String kodebetydning, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm)
        {
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                        "opdateret", 
                        "lokalid",
                        "ydernr",
                        "initialer",
                        "cpr",
                        "kode",
                        "kodeansvarlig",
                        "kodebetydning",                           
                        "_operator",
                        "vaerdi",
                        "enhed",
                        "refFra",
                        "refTil",
                        "refTekst",
                        "abnorm"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           cpr,
                           kode,
                           kodeansvarlig,
                           kodebetydning,
                           _operator,
                           vaerdi,
                           enhed,
                           refFra,
                           refTil,
                           refText,
                           abnorm
                       };

            XmlDocument doc = ComUtil.makeinsert("LaboratorieVaerdi", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
        }

        /// <summary>
        /// Batch variant: unless startStamdata opened this version, it does nothing and returns 0.
        /// Otherwise, the first time an egenLaegeYdernr appears in the batch, it is recorded and a
        /// startStamdata command with that value as Version is posted. The row itself is then
        /// posted. All of this happens under the stamdata lock.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetStamdata(string ClientIdentifier, string version, string cpr, string fornavn, string efternavn, string egenLaegeYdernr, string amtsKode)
        {
            lock (stamdata)
            {
                HashSet<string> localcpr = stamdata.ContainsKey(version) ? stamdata[version] : null;
                if (localcpr != null)
                {
                    if (!localcpr.Contains(egenLaegeYdernr))
                    {//se om der allerede findes en egenlaege. hvis ja, sender vi en startStamdata til denne
                        localcpr.Add(egenLaegeYdernr);
                        XmlDocument doc = new XmlDocument();
                        XmlNode node = doc.CreateElement("startStamdata");
                        doc.AppendChild(node);

                        ComUtil.addDataElement(node, "Version", egenLaegeYdernr);
                        ComUtil.setOnBehalfOf(doc, ClientIdentifier);
                        String cmd = doc.OuterXml;

                        // Posted without waiting; the row below follows on the same queue.
                        rlsipostCommand<Int32>(cmd);
                    }

                    // The direct overload with the same arguments posts the row itself.
                    return in_indsaetStamdata(ClientIdentifier, version, cpr, fornavn, efternavn, egenLaegeYdernr, amtsKode, false);
                }
                else return new ConstantAsyncRes<Int32>(0);
            }
        }

        /// <summary>
        /// Direct variant. It decodes cpr into birthday and sex, which start as MinValue and
        /// Ukendt, and posts an IndsaetStamdata command holding one PatientPopulation record. check
        /// is 0, startdato is now and slutdato is MinValue.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetStamdata(string ClientIdentifier, string version, string cpr, string fornavn, string efternavn, string egenLaegeYdernr, string amtsKode, Boolean removenull)
        {
            dk.dalvilix.Util.Cpr.Koen koen = dk.dalvilix.Util.Cpr.Koen.Ukendt;
            DateTime foedselsdag = DateTime.MinValue;

            //decoding af cpr internt. eksternt er rlsi afh af cpr og konsturerer selv kolonner
            dk.dalvilix.Util.Cpr.decodecpr(ref cpr, ref foedselsdag, ref koen, false);

            // Sex is sent as its enum number.
            int aKoen = (int)koen;
            string[] kolonner = new string[]{
                           "opdateret", 
                           "check", 
                           "startdato", 
                           "slutdato", 
                           "version",
                           "cpr",
                           "koen",
                           "foedselsdag",
                           "fornavn",
                           "efternavn",
                            "egenlaegeydernr",
                            "amtskode",                            
                       };

            Object[] data = new object[]{
                    DateTime.Now, 
                    0, 
                    DateTime.Now, 
                    DateTime.MinValue,                            
                    version,
                    cpr,
                    aKoen,
                    foedselsdag,
                    fornavn,
                    efternavn,
                    egenLaegeYdernr,
                    amtsKode,
                       };


            XmlDocument doc = ComUtil.makeSimpleCommand("IndsaetStamdata");

            // The record goes inside the IndsaetStamdata command as a PatientPopulation record,
            // not as a plain insert.
            ComUtil.addRecord(doc.DocumentElement, "PatientPopulation", kolonner, data);

            ComUtil.setOnBehalfOf(doc, ClientIdentifier);
            String xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        /// <summary>
        /// Batch state: for each version, the values recorded between startStamdata and
        /// slutStamdata. Locked on itself.
        /// </summary>
        Dictionary<String, HashSet<String>> stamdata = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Opens a batch; a second start for the same version keeps the existing set.
        /// </summary>
        private IAsyncRes<Int32> in_startStamdata(string ClientIdentifier, string version)
        {
            lock (stamdata)
            {
                if (!stamdata.ContainsKey(version))
                {
                    stamdata[version] = new HashSet<string>();
                }
            }
            return new ConstantAsyncRes<Int32>(0);
        }
        private IAsyncRes<Int32> in_sletDiagnose(string ClientIdentifier, string lokalid)
        {
            XmlDocument doc = ComUtil.makeSimpleDelete("Diagnose", "lokalid",lokalid);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);
            string xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }
        private IAsyncRes<Int32> in_sletAnalyse(string ClientIdentifier, string lokalid)
        {
            XmlDocument doc = ComUtil.makeSimpleDelete("LaboratorieVaerdi", "lokalid",lokalid);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);
            string xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        /// <summary>
        /// Closes a batch: posts one SlutStamdata per recorded value, with that value as Version,
        /// then forgets the version. Unknown versions just return 0.
        /// </summary>
        private IAsyncRes<Int32> in_slutStamdata(string ClientIdentifier, string version)
        {
            lock (stamdata)
            {
                HashSet<string> localcpr = stamdata.ContainsKey(version) ? stamdata[version] : null;
                if (localcpr != null)
                {
                    foreach (String cpr in localcpr)
                    {
                        XmlDocument doc = new XmlDocument();
                        XmlNode node = doc.CreateElement("SlutStamdata");
                        doc.AppendChild(node);

                        ComUtil.addDataElement(node,"Version",cpr);
                        ComUtil.setOnBehalfOf(doc,ClientIdentifier);
                        String cmd=doc.OuterXml;

                        rlsipostCommand<Object>(cmd);
                    }
                }
                stamdata.Remove(version);
                return new ConstantAsyncRes<Int32>(0);
            }
        }

        private IAsyncRes<Int32> in_indsaetDiagnose(string ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, string icpckode, String kodebetydning)
        {
            string xml;
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);
           

            string[] kolonner = new string[]{
                           "opdateret", 
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "cpr",
                           "icpckode",
                           "kodebetydning"                           
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           cpr,
                           icpckode,
                           kodebetydning
                       };

            XmlDocument doc = ComUtil.makeinsert("Diagnose", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
        }






        /// <summary>
        /// Login goes at high priority with error value 1, like logout.
        /// </summary>
        private IAsyncRes<Int32> in_logInd(String ClientIdentifier, String ydernr, String initialer)
        {           
            string xml;

            XmlDocument doc = ComUtil.makeSimpleCommand("LogInd", new String[] { "ydernr", "initialer" }, new Object[] { ydernr, initialer });
            ComUtil.setOnBehalfOf(doc, ClientIdentifier); 

            xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml, ServerJobPriority.High, 1);                
        }


        private IAsyncRes<Int32> in_logInd2(String ClientIdentifier, String ydernr, String initialer, String logindId)
        {
            string xml;

            XmlDocument doc = ComUtil.makeSimpleCommand("LogInd", new String[] { "ydernr", "initialer", "logindid" }, new Object[] { ydernr, initialer, logindId });
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);

            xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml, ServerJobPriority.High, 1); 
        }

        /******************** gui **********************/
        public void gui_lukSentinel(String ClientIdentifier, Boolean Restart)
        {
            // Shuts down, ignoring errors, then restarts or exits the Windows Forms application.
            try
            {
                gui_shutdown();
            }
            catch { }
            if (Restart)
                Application.Restart();
            else
                Application.Exit();
        }

        /// <summary>
        /// True for null or an empty string; whitespace counts as not empty.
        /// </summary>
        public bool isEmpty(String s)
        {
            return (s == null || s.Length == 0);

        }

        /// <summary>
        /// Runs on the GUI thread via indsaetPost. When the call is local (no ClientIdentifier),
        /// comes from a file and the file is not on the server, the file is read here and its
        /// content is sent instead. fraFil is then cleared, and the file is deleted when asked. Any
        /// exception, including a missing file, is logged and gives a completed result of 1.
        /// </summary>
        public IAsyncRes<Int32> in_indsaetPost(String ClientIdentifier, String lokalid, String ydernr, String initialer,
            Boolean udgaaende, Boolean fraFil, Boolean paaServer, Boolean sletEfterImport, String postEllerFilNavn)
        {
            try
            {
                if (isEmpty(ClientIdentifier) && fraFil && paaServer == false)
                {
                    String filnavn = postEllerFilNavn;
                    using (StreamReader sr = new StreamReader(filnavn))
                    {
                        postEllerFilNavn = sr.ReadToEnd();
                    }   // StreamReader sr	                    	
                    fraFil = false;   //der er læst fra fil nu
                    if (sletEfterImport)
                        File.Delete(filnavn);
                }

                XmlDocument doc = ComUtil.makeSimpleCommand("indsaetPost", new String[] { "lokalid", "ydernr", "initialer", "udgaaende", "frafil", "paaserver", "sletefterimport", "postellerfilnavn" },
                    new Object[] { lokalid, ydernr, initialer, udgaaende, fraFil, paaServer, sletEfterImport, postEllerFilNavn });
                ComUtil.setOnBehalfOf(doc, ClientIdentifier);
                String xml = doc.OuterXml;
                return rlsipostCommand<Int32>(xml);
            }
            catch (Exception e) //hvis der er fejl i indsaetPost eller ellers fejl i funktion
            {
                Logs.doTryLog("Klient - in_indsaetPost: " + e.ToString(), LogSeverity.Error);
                return new ConstantAsyncRes<Int32>(1);
            }
        }

        public IAsyncRes<Int32> in_sletPost(String ClientIdentifier, String lokalid)
        {
            // Deletes the ElektroniskPost row with that lokalid, on behalf of the client.
            XmlDocument doc = ComUtil.makeSimpleDelete("ElektroniskPost", "lokalid", lokalid);
            ComUtil.setOnBehalfOf(doc,ClientIdentifier);
            string xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        /// <summary>
        /// The three event shortcuts post a Haendelse row with a fixed event code and no event
        /// data.
        /// </summary>
        public IAsyncRes<Int32> in_medicinOpdateret(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            return in_registrerHaendelse(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, "medicinOpdateret", null);
        }
        public IAsyncRes<Int32> in_lukkerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            return in_registrerHaendelse(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, "lukkerJournal", null);
        }
        public IAsyncRes<Int32> in_aabnerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            return in_registrerHaendelse(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, "aabnerJournal", null);
        }

        /// <summary>
        /// Same pattern as the inserts, into Haendelse.
        /// </summary>
        public IAsyncRes<Int32> in_registrerHaendelse(string ClientIdentifier, string ydernr, string initialer,
            string egenlaegeydernr, string egenlaegeinitialer, string cpr, String haendelsesKode, String haendelsesData)
        {
            string xml;

            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{"opdateret", 
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "haendelseskode",
                        "haendelsesdata"
                       };

            
            Object[] data = new object[]{
                           DateTime.Now,
                           ydernr,
                           initialer,                
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           haendelsesKode,
                           haendelsesData
                       };

            XmlDocument doc = ComUtil.makeinsert("Haendelse", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);                              
        }

        /// <summary>
        /// Version 2 inserts add the egenlaegeydernr and egenlaegeinitialer columns.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetYdelse2(string ClientIdentifier, string lokalid, string ydernr, 
            string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string ydelseskode, 
            String ydelsestekst)
        {
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

               string[] kolonner = new string[]{
                           "opdateret", 
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "ydelseskode",
                           "ydelsestekst"};

               Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           ydelseskode,
                           ydelsestekst};

               XmlDocument doc = ComUtil.makeinsert("Ydelse", kolonner, data, false);
               ComUtil.setOnBehalfOf(doc, ClientIdentifier);


               String xml = doc.OuterXml;
               return rlsipostCommand<Int32>(xml);             
        }

        /// <summary>
        /// Twenty-four columns kept aligned with data by index; styrke is sent as a float.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetMedicin2(string ClientIdentifier, string lokalid, string ydernr,
            string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string varenummer, 
            string atckode, string form, string navn, float styrke, string styrkeEnhed, string styrkeTekst,
            string pakning, string dosKode, string dosKort, string dosLang, int dosPeriodeIDage, string indKode, 
            string indikation, int antalPakn, int antalIte, int IteIntervalIDage)
        {

            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "varenummer",
                           "atckode",
                           "form",
                           "navn",
                           "styrke",
                           "styrkeenhed",
                           "styrketekst",
                           "pakning",
                           "dosKode",
                           "dosKort",
                           "dosLang",
                           "dosperiodeidage",
                           "indKode",
                           "indikation",
                           "antalPakn",
                           "antalIte",
                           "iteintervalidage"                            
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           varenummer,
                           atckode,
                           form,
                           navn,
                           styrke,
                           styrkeEnhed,
                           styrkeTekst,
                           pakning,
                           dosKode,
                           dosKort,
                           dosLang,
                           dosPeriodeIDage,
                           indKode,
                           indikation,
                           antalPakn,
                           antalIte,
                           IteIntervalIDage
                       };

            XmlDocument doc = ComUtil.makeinsert("Medicin", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            var xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
            
        }

        private IAsyncRes<Int32> in_indsaetAnalyse2(string ClientIdentifier, string lokalid, string ydernr, 
            string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, String kode, 
            String kodeansvarlig, String kodebetydning, int _operator, String vaerdi, String enhed, String refFra, 
            String refTil, String refText, String abnorm)
        {
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                        "opdateret", 
                        "lokalid",
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "kode",
                        "kodeansvarlig",
                        "kodebetydning",                           
                        "_operator",
                        "vaerdi",
                        "enhed",
                        "refFra",
                        "refTil",
                        "refTekst",
                        "abnorm"
                       };
            
            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           kode,
                           kodeansvarlig,
                           kodebetydning,
                           _operator,
                           vaerdi,
                           enhed,
                           refFra,
                           refTil,
                           refText,
                           abnorm
                       };

            XmlDocument doc = ComUtil.makeinsert("LaboratorieVaerdi", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
            
        }

        private IAsyncRes<Int32> in_indsaetDiagnose2(string ClientIdentifier, string lokalid, string ydernr, 
            string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string icpckode, String kodebetydning)
        {
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);
           

            string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "icpckode",
                           "kodebetydning"                           
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           icpckode,
                           kodebetydning
                       };

            XmlDocument doc = ComUtil.makeinsert("Diagnose", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
             
        }

        /// <summary>
        /// Maps the update arguments onto the direct population insert: regionskode goes to the
        /// amtskode column, and ydernr, initialer and egenlaegeinitialer are not sent.
        /// </summary>
        private IAsyncRes<Int32> in_opdaterStamdata(string ClientIdentifier, string ydernr, string initialer,
            string egenlaegeydernr, string egenlaegeinitialer, string cpr, string fornavn, string efternavn, String regionskode)
        {
            return in_indsaetStamdata(ClientIdentifier, null, cpr, fornavn, efternavn, egenlaegeydernr, regionskode, true);
        }

        /// <summary>
        /// Version 3 adds the ICD-10 code and its meaning next to the ICPC code.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetDiagnose3(string ClientIdentifier, string lokalid, string ydernr, string initialer,
            string egenlaegeydernr, string egenlaegeinitialer, string cpr, string icpckode, String kodebetydning, 
            string icd10kode, String icd10kodebetydning)
        {
            
 		    in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "icpckode",
                           "kodebetydning",
                           "icd10kode",
                           "icd10kodebetydning"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           icpckode,
                           kodebetydning,
                           icd10kode,
                           icd10kodebetydning
                       };

            XmlDocument doc = ComUtil.makeinsert("Diagnose", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);

            var xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
        }
       

        /// <summary>
        /// Public entry points for journal systems share one shape: queue the matching in_ method
        /// on inJobs and return 0 at once. The caller never sees the server's result or an error.
        /// </summary>
        public Int32 indsaetYdelse(String ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, string ydelseskode, String ydelsestekst)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetYdelse(ClientIdentifier, lokalid, ydernr, initialer, cpr, ydelseskode, ydelsestekst));

            return 0;
        }

        /// <summary>
        /// The command is queued in any case; the return value is only the local key check, 0 when
        /// valid and 1 otherwise.
        /// </summary>
        public Int32 systemLogin(String systemname, String systemkey)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_systemLogin(systemname, systemkey));
            
            if (dk.dalvilix.Cryptography.CryptUtils.VerifySystemName(systemname, systemkey))
                return 0;
            else return 1;
        }

         public Int32 systemLogin2(String systemname, String systemkey, String systemversion)
        {	
            inJobs.AsyncNestedExec<Int32>( () => in_systemLogin2( systemname, systemkey, systemversion ) );    		
    		
        	if (dk.dalvilix.Cryptography.CryptUtils.VerifySystemName(systemname, systemkey))
        		return 0;
        	else return 1;
         }  
         
        public Int32 sletYdelse(String ClientIdentifier, string lokalid)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_sletYdelse(ClientIdentifier, lokalid));
            return 0;

        }

        public Int32 sletMedicin(String ClientIdentifier, string lokalid)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_sletMedicin(ClientIdentifier, lokalid));
            return 0;
        }

       /// <summary>
       /// administrer and administrer2 fill in the missing arguments with a null cpr and an empty
       /// kontekst, which in_administrer5 parses with its default.
       /// </summary>
       public Int32 administrer(String ClientIdentifier, String ydernr, String initialer)
       {
           return administrer2(ClientIdentifier, ydernr, initialer, null);
       }

       public Int32 administrer2(String ClientIdentifier, String ydernr, String initialer, String cpr)
       {
           return administrer5(ClientIdentifier, ydernr, initialer, cpr, "");
       }

        public Int32 indsaetMedicin(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String atckode, String form, 
            String navn, String pakning,String dosKode, String dosKort, String dosLang, String indKode, String indikation, int antalPakn, int antalIte)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetMedicin(ClientIdentifier, lokalid, ydernr, initialer, cpr, atckode, form, navn, pakning, dosKode, dosKort, dosLang, indKode, indikation, antalPakn, antalIte));
             return 0;
        }


        /**** logind/logud *****/
        public Int32 logUd(String ClientIdentifier, String ydernr, String initialer) 
        {
            inJobs.AsyncNestedExec<Int32>(() => in_logUd(ClientIdentifier, ydernr, initialer));
            return 0;
        }

        public Int32 logUd2(String ClientIdentifier, String ydernr, String initialer, string logudId)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_logUd2(ClientIdentifier, ydernr, initialer, logudId));
            return 0;
        }

        public Int32 indsaetAnalyse(String ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, string kode, string kodeansvarlig,
            String kodebetydning, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetAnalyse(ClientIdentifier, lokalid, ydernr, initialer, cpr, kode, kodeansvarlig, kodebetydning, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm));
            return 0;
        }

        /// <summary>
        /// Goes to the batch overload, so it has an effect only between startStamdata and
        /// slutStamdata for the same version.
        /// </summary>
        public Int32 indsaetStamdata(String ClientIdentifier, string version, string cpr, string fornavn, string efternavn, string egenLaegeYdernr, string amtsKode)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetStamdata(ClientIdentifier, version, cpr, fornavn, efternavn, egenLaegeYdernr, amtsKode));
            return 0;
        }

        /// <summary>
        /// startStamdata and slutStamdata bracket a batch; see in_startStamdata and
        /// in_slutStamdata.
        /// </summary>
        public Int32 startStamdata(String ClientIdentifier, String version)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_startStamdata(ClientIdentifier, version));
            return 0;
        }

        public Int32 sletDiagnose(String ClientIdentifier, String lokalid)
        {
           inJobs.AsyncNestedExec<Int32>(()=>in_sletDiagnose(ClientIdentifier,lokalid));
           return 0;
        }

        public Int32 sletAnalyse(String ClientIdentifier, String lokalid)
        {
           inJobs.AsyncNestedExec<Int32>(()=>in_sletAnalyse(ClientIdentifier,lokalid));
           return 0;
           
        }
        public Int32 slutStamdata(String ClientIdentifier, String version)
        {
            inJobs.AsyncNestedExec<Int32>(()=>in_slutStamdata(ClientIdentifier,version));
            return 0;
        }

        public Int32 indsaetDiagnose(String ClientIdentifier, string lokalid, string ydernr, string initialer, string cpr, string icpckode, String kodebetydning)
        {
           inJobs.AsyncNestedExec<Int32>(()=>in_indsaetDiagnose(ClientIdentifier,lokalid,ydernr,initialer,cpr,icpckode,kodebetydning));
           return 0;
        }



        public Int32 logInd(String ClientIdentifier, String ydernr, String initialer)
        {
            inJobs.AsyncNestedExec<Int32>(()=>in_logInd(ClientIdentifier,ydernr,initialer));
            return 0;
        }


        public Int32 logInd2(String ClientIdentifier, String ydernr, String initialer, String logindId)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_logInd2(ClientIdentifier, ydernr, initialer, logindId));
            return 0;
        }

        /************** gui **************************/
        public Int32 lukSentinel(String ClientIdentifier)
        {
            // Shutdown runs on the GUI thread, so the caller, possibly a remote one, gets its 0
            // before the application exits.
            GuiJobs.AsyncExec(new System.Action(() => gui_lukSentinel(ClientIdentifier,false)), false);
            return 0;
        }


        /****** indsaetPost ********/
        public Int32 indsaetPost(String ClientIdentifier, String lokalid, String ydernr, String initialer, Boolean udgaaende, Boolean fraFil, Boolean paaServer, Boolean sletEfterImport, String postEllerFilNavn)
        {
            // Unlike the other entry points, this runs on the GUI thread through BeginInvoke, and
            // any file reading happens there.
            Delegate d = new IndsaetPostDelegate(in_indsaetPost);
            object[] param = new object[] { ClientIdentifier, lokalid, ydernr, initialer, udgaaende, fraFil, paaServer, sletEfterImport, postEllerFilNavn };
            GuiJobs.BeginInvoke(d, param); 
            return 0;
        }

        public Int32 sletPost(String ClientIdentifier, String lokalid)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_sletPost(ClientIdentifier, lokalid));
            return 0;
        }

        public Int32 medicinOpdateret(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_medicinOpdateret(ClientIdentifier,ydernr,initialer,egenlaegeydernr,egenlaegeinitialer,cpr));
            return 0;
        }
        public Int32 lukkerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_lukkerJournal(ClientIdentifier,ydernr,initialer,egenlaegeydernr,egenlaegeinitialer,cpr));
            return 0;
        }
        public Int32 aabnerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_aabnerJournal(ClientIdentifier,ydernr,initialer,egenlaegeydernr,egenlaegeinitialer,cpr));
            return 0;
        }
        public Int32 registrerHaendelse(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_registrerHaendelse(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, haendelsesKode, haendelsesData));
            return 0;
        }
        

        

        public Int32 indsaetAnalyse2(String ClientIdentifier, string lokalid, string ydernr, string initialer, string egenlaegeydernr, 
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetAnalyse2(ClientIdentifier, lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm));
            return 0;
        }

        public Int32 indsaetDiagnose2(String ClientIdentifier, string lokalid, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, string icpckode, String kodebetydning)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetDiagnose2(ClientIdentifier, lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning));
            return 0;
        }

        public Int32 indsaetYdelse2(String ClientIdentifier, string lokalid, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer,
            string cpr, string ydelseskode, String ydelsestekst)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetYdelse2(ClientIdentifier, lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, ydelseskode, ydelsestekst));
            return 0;
        }
        public Int32 indsaetMedicin2(String ClientIdentifier, string lokalid, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, 
            string varenummer, string atckode, string form, string navn, float styrke, string styrkeEnhed, string styrkeTekst, string pakning, string dosKode, string dosKort, string dosLang,
            int dosPeriodeIDage, string indKode, string indikation, int antalPakn, int antalIte, int IteIntervalIDage)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetMedicin2(ClientIdentifier, lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, varenummer, atckode, form, navn, styrke, styrkeEnhed, styrkeTekst, pakning, dosKode, dosKort, dosLang, dosPeriodeIDage, indKode, indikation, antalPakn, antalIte, IteIntervalIDage));
            return 0;
        }

        public Int32 opdaterStamdata(String ClientIdentifier, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, string fornavn, string efternavn, String regionskode)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_opdaterStamdata(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, fornavn, efternavn, regionskode));
            return 0;
        }

        public Int32 indsaetDiagnose3(String ClientIdentifier, string lokalid, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, 
            string icpckode, String kodebetydning, string icd10kode, String icd10kodebetydning)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetDiagnose3(ClientIdentifier, lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning, icd10kode, icd10kodebetydning));
            return 0;
        }



        /// <summary>
        /// Like opdaterStamdata, with an emailadresse column added.
        /// </summary>
        public Int32 opdaterStamdata4(String ClientIdentifier, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, 
            string cpr, string fornavn, string efternavn, string regionskode, string emailadresse)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_opdaterStamdata4(
                ClientIdentifier, 
                ydernr, initialer, 
                egenlaegeydernr, 
                egenlaegeinitialer, 
                cpr, fornavn, efternavn, regionskode, emailadresse));
            return 0;
        }

        /// <summary>
        /// Same as the direct in_indsaetStamdata plus emailadresse; regionskode goes to the
        /// amtskode column.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetStamdata4(
            string ClientIdentifier, string version, string cpr, string fornavn, string efternavn, 
            string egenLaegeYdernr, string regionskode, string emailadresse, Boolean removenull)
        {
            dk.dalvilix.Util.Cpr.Koen koen = dk.dalvilix.Util.Cpr.Koen.Ukendt;
            DateTime foedselsdag = DateTime.MinValue;

            //decoding af cpr internt. eksternt er rlsi afh af cpr og konsturerer selv kolonner
            dk.dalvilix.Util.Cpr.decodecpr(ref cpr, ref foedselsdag, ref koen, false);

            int aKoen = (int)koen;
            string[] kolonner = new string[]{
                           "opdateret", 
                           "check", 
                           "startdato", 
                           "slutdato", 
                           "version",
                           "cpr",
                           "koen",
                           "foedselsdag",
                           "fornavn",
                           "efternavn",
                           "egenlaegeydernr",
                           "amtskode",
                           "emailadresse"
                       };

            Object[] data = new object[]{
                    DateTime.Now, 
                    0, 
                    DateTime.Now, 
                    DateTime.MinValue,                            
                    version,
                    cpr,
                    aKoen,
                    foedselsdag,
                    fornavn,
                    efternavn,
                    egenLaegeYdernr,
                    regionskode,
                    emailadresse
                       };


            XmlDocument doc = ComUtil.makeSimpleCommand("IndsaetStamdata");

            ComUtil.addRecord(doc.DocumentElement, "PatientPopulation", kolonner, data);

            ComUtil.setOnBehalfOf(doc, ClientIdentifier);
            String xml = doc.OuterXml;
            return rlsipostCommand<Int32>(xml);
        }

        private IAsyncRes<Int32> in_opdaterStamdata4(string ClientIdentifier, string ydernr, string initialer,
            string egenlaegeydernr, string egenlaegeinitialer, string cpr, string fornavn, string efternavn, String regionskode, String emailadresse)
        {
            return in_indsaetStamdata4(ClientIdentifier, null, cpr, fornavn, efternavn, egenlaegeydernr, regionskode, emailadresse, true);
        }


        /// <summary>
        /// Version 4 methods add haendelsestidspunkt, parsed by checkAndInitHaendelsestidspunkt.
        /// </summary>
        public Int32 indsaetAnalyse4(String ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr, 
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetAnalyse4(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, producentKode, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm));
            return 0;
        }

        /// <summary>
        /// An unparseable haendelsestidspunkt becomes the current time; producentKode is added to
        /// the lab row.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetAnalyse4(string ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr,
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, int _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                        "opdateret", 
                        "lokalid",
                        "haendelsestidspunkt",
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "kode",
                        "kodeansvarlig",
                        "kodebetydning",                           
                        "producentKode",
                        "_operator",
                        "vaerdi",
                        "enhed",
                        "refFra",
                        "refTil",
                        "refTekst",
                        "abnorm"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           kode,
                           kodeansvarlig,
                           kodebetydning,
                           producentKode,
                           _operator,
                           vaerdi,
                           enhed,
                           refFra,
                           refTil,
                           refText,
                           abnorm
                       };

            XmlDocument doc = ComUtil.makeinsert("LaboratorieVaerdi", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);

        }

       private IAsyncRes<Int32> in_indsaetMedicin4(string ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, 
            string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string varenummer, 
            string atckode, string form, string navn, float styrke, string styrkeEnhed, string styrkeTekst,
            string pakning, string dosKode, string dosKort, string dosLang, int dosPeriodeIDage, string indKode, 
            string indikation, int antalPakn, int antalIte, int IteIntervalIDage)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "haendelsestidspunkt",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "varenummer",
                           "atckode",
                           "form",
                           "navn",
                           "styrke",
                           "styrkeenhed",
                           "styrketekst",
                           "pakning",
                           "dosKode",
                           "dosKort",
                           "dosLang",
                           "dosperiodeidage",
                           "indKode",
                           "indikation",
                           "antalPakn",
                           "antalIte",
                           "iteintervalidage"                            
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           varenummer,
                           atckode,
                           form,
                           navn,
                           styrke,
                           styrkeEnhed,
                           styrkeTekst,
                           pakning,
                           dosKode,
                           dosKort,
                           dosLang,
                           dosPeriodeIDage,
                           indKode,
                           indikation,
                           antalPakn,
                           antalIte,
                           IteIntervalIDage
                       };

            XmlDocument doc = ComUtil.makeinsert("Medicin", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            var xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);

        }

        public Int32 indsaetMedicin4(String ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr,
            string varenummer, string atckode, string form, string navn, float styrke, string styrkeEnhed, string styrkeTekst, string pakning, string dosKode, string dosKort, string dosLang,
            int dosPeriodeIDage, string indKode, string indikation, int antalPakn, int antalIte, int IteIntervalIDage)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetMedicin4(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, varenummer, atckode, form, navn, styrke, styrkeEnhed, styrkeTekst, pakning, dosKode, dosKort, dosLang, dosPeriodeIDage, indKode, indikation, antalPakn, antalIte, IteIntervalIDage));
            return 0;
        }

        /// <summary>
        /// Empty icpckilde or icd10kilde become INGEN_KILDE before the row is built.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetDiagnose4(String ClientIdentifier, string lokalid, String haendelsestidspunkt, 
            string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string icpckode, String kodebetydning, String icpckilde, string icd10kode, String icd10kodebetydning, String icd10kilde)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);

            if (String.IsNullOrEmpty(icpckilde))
                icpckilde = INGEN_KILDE;

            if (String.IsNullOrEmpty(icd10kilde))
                icd10kilde = INGEN_KILDE;

            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);


          string[] kolonner = new string[]{
                           "opdateret",
                           "lokalid",
                           "haendelsestidspunkt",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "icpckode",
                           "kodebetydning",
                           "icpckilde",
                           "icd10kode",
                           "icd10kodebetydning",
                           "icd10kilde"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           icpckode,
                           kodebetydning,
                           icpckilde,
                           icd10kode,
                           icd10kodebetydning,
                           icd10kilde
                       };

            XmlDocument doc = ComUtil.makeinsert("Diagnose", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            var xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
        }

        public Int32 indsaetDiagnose4(String ClientIdentifier, string lokalid, String haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer,
            string cpr, string icpckode, String kodebetydning, String icpckilde, string icd10kode, String icd10kodebetydning, String icd10kilde)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetDiagnose4(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning, icpckilde, icd10kode, icd10kodebetydning, icd10kilde));
            return 0;
        }

        /// <summary>
        /// Ydelse row with the event time added.
        /// </summary>
        private IAsyncRes<Int32> in_indsaetYdelse4(string ClientIdentifier, string lokalid, String haendelsestidspunkt, 
            string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, String cpr, string ydelseskode, 
            String ydelsestekst)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

               string[] kolonner = new string[]{
                           "opdateret", 
                           "lokalid",
                           "haendelsestidspunkt",
                           "ydernr",
                           "initialer",
                           "egenlaegeydernr",
                           "egenlaegeinitialer",
                           "cpr",
                           "ydelseskode",
                           "ydelsestekst",
            }; 
               Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           ydelseskode,
                           ydelsestekst};

               XmlDocument doc = ComUtil.makeinsert("Ydelse", kolonner, data, false);
               ComUtil.setOnBehalfOf(doc, ClientIdentifier);


               String xml = doc.OuterXml;
               return rlsipostCommand<Int32>(xml);
               
        }

        public Int32 indsaetYdelse4(String ClientIdentifier, string lokalid, String haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer,
            string cpr, string ydelseskode, String ydelsestekst)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetYdelse4(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, ydelseskode, ydelsestekst));

            return 0;
        }

        /// <summary>
        /// Haendelse row with the event time added; it is public, like in_registrerHaendelse.
        /// </summary>
        public IAsyncRes<Int32> in_registrerHaendelse4(string ClientIdentifier, string haendelsestidspunkt, string ydernr, string initialer,
            string egenlaegeydernr, string egenlaegeinitialer, string cpr, String haendelsesKode, String haendelsesData)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);

            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{"opdateret",
                        "haendelsestidspunkt",
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "haendelseskode",
                        "haendelsesdata"
                       };


            Object[] data = new object[]{
                           DateTime.Now,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,                
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           haendelsesKode,
                           haendelsesData
                       };

            XmlDocument doc = ComUtil.makeinsert("Haendelse", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);
        }

        public Int32 registrerHaendelse4(String ClientIdentifier, String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_registrerHaendelse4(ClientIdentifier, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, haendelsesKode, haendelsesData));
            return 0;
        }

        /// <summary>
        /// Version 5 adds producent and proevetagningsTidspunkt; an unparseable sampling time is
        /// sent as DateTime.MinValue.
        /// </summary>
        public Int32 indsaetAnalyse5(String ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr,
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, String producent, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm, string proevetagningsTidspunkt)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetAnalyse5(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, producentKode, producent, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm, proevetagningsTidspunkt));
            return 0;
        }

        private IAsyncRes<Int32> in_indsaetAnalyse5(string ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr,
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, String producent, int _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm, String proevetagningsTidspunkt)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);
            DateTime dtProevetagningstidspunkt = checkAndInitProevetagningstidspunkt(proevetagningsTidspunkt);
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                        "opdateret", 
                        "lokalid",
                        "haendelsestidspunkt",
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "kode",
                        "kodeansvarlig",
                        "kodebetydning",                           
                        "producentKode",
                        "producent",
                        "_operator",
                        "vaerdi",
                        "enhed",
                        "refFra",
                        "refTil",
                        "refTekst",
                        "abnorm",
                        "proevetagningsTidspunkt"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           kode,
                           kodeansvarlig,
                           kodebetydning,
                           producentKode,
                           producent,
                           _operator,
                           vaerdi,
                           enhed,
                           refFra,
                           refTil,
                           refText,
                           abnorm,
                           dtProevetagningstidspunkt
                       };

            XmlDocument doc = ComUtil.makeinsert("LaboratorieVaerdi", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);

        }

        /// <summary>
        /// Entry point for administration requests; see in_administrer5.
        /// </summary>
        public int administrer5(string ClientIdentifier, string ydernr, string initialer, string cpr, string kontekst)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_administrer5(ClientIdentifier, ydernr, initialer, cpr, kontekst));

            return 0;
        }

        /// <summary>
        /// Parses an XML date/time and returns it with Kind Unspecified. Null, empty or malformed
        /// input gives the current local time.
        /// </summary>
        private static DateTime checkAndInitHaendelsestidspunkt(String haendelsestidspunkt)
        {
            try
            {
                return XmlConvert.ToDateTime(haendelsestidspunkt, XmlDateTimeSerializationMode.Unspecified);
            }
            catch
            {
                return DateTime.Now;
            }

        }

        /// <summary>
        /// Same parsing, but a failure gives DateTime.MinValue, so a missing sampling time can be
        /// told apart from now.
        /// </summary>
        private static DateTime checkAndInitProevetagningstidspunkt(String proevetagningsTidspunkt)
        {
            try
            {
                return XmlConvert.ToDateTime(proevetagningsTidspunkt, XmlDateTimeSerializationMode.Unspecified);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public void gui_ShowError(String header, String text, Int32 timeout, EventHandler clicked)
        {
            dk.dalvilix.Status.StatusPopup.ShowError(header, text, timeout, clicked);      
        }

        /// <summary>
        /// Posts the popup to the GUI thread without waiting.
        /// </summary>
        public void ShowError(String header, String text, Int32 timeout, EventHandler clicked)
        {
            Action send = () =>
            {
                gui_ShowError(header, text, timeout, clicked);
            };
            GuiJobs.AsyncExec(send, false);

        }
      

        /// <summary>
        /// Runs on the GUI thread and shows the server search dialog.
        /// </summary>
        public void gui_FindLocalServers(Int32 code, String errMsg, String infoMsg)
        {
            FindServer.show(code, errMsg, infoMsg, this);
        }

        /// <summary>
        /// Opens the search dialog on the GUI thread with a code and two messages; the callers
        /// below use -1 for none found and 1 for several found.
        /// </summary>
        public void FindLocalServersAsync(Int32 code, String errMsg, String infoMsg) 
        {
            Action send = () =>
            {
                gui_FindLocalServers(code, errMsg, infoMsg);
            };
            GuiJobs.AsyncExec(send, false);

        }

        /// <summary>
        /// Handles every server message on the GUI thread. It decrypts, unzips and parses the text,
        /// then gives reqresp the first chance, since replies to its requests are matched there.
        /// Otherwise the lowercased root element name selects one action in the do-while(false)
        /// block, which runs once. The result is 0 except for udfoerkommando, which returns the
        /// command's code.
        /// </summary>
        private int gui_reply(String reply)
        {
            // Undoes the client's outgoing order: decrypt first, then unzip.
            reply = dk.dalvilix.Cryptography.CryptUtils.Decrypt(reply);
            reply = dk.dalvilix.Util.Zip.FromZippedBase64Command(reply);

            XmlDocument XDoc = new XmlDocument();
            XDoc.LoadXml(reply);
            // Replies to reqresp requests are consumed here and not dispatched further.
            if (reqresp.HandleResponse(XDoc))
                return 0;

            XmlNode node = XDoc.DocumentElement;

            do
            {
                string nodeName = node.Name.ToLower();

                // keepalivelocal comes from the client's own timer, so it must not count as
                // contact from the server.
                if (!nodeName.Equals("keepalivelocal"))
                    lastReplyFromLocalServer = DateTime.Now;

                // An open journal sets the current patient and a closed one clears it.
                if (nodeName.Equals("journalaabenchanged"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    String cpr = ComUtil.Value(node, "cpr", "");
                    Boolean aaben = ComUtil.Value(node, "aaben", false);
                    if (aaben)
                         usersContext.CurrentPatient = cpr;
                    else usersContext.CurrentPatient = null;
                 
                    return 0;
                }
                else if (nodeName.Equals("loggedinchanged"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    // Builds a User from ydernr and initialer and passes it to usersContext.Login
                    // or Logout.
                    Boolean loggedin = ComUtil.Value(node, "loggedin", false);
                    User user = new User() { Ydernr = ydernr, Init = initialer };
                    if (loggedin)                    
                          usersContext.Login(user);
                    else usersContext.Logout(user);                    

                    return 0;
                }
                else if (nodeName.Equals("ydernrbenyttersentinel"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    Boolean benyttersentinel = ComUtil.Value(node, "benyttersentinel", true);
                    // Defaults to true when the field is absent.
                    ClientAdminstration.setYdernrBenytterSentinel(ydernr, benyttersentinel);
                    return 0;
                }
                else if (nodeName.Equals("lokaldatabasesidstslettet"))
                {
                    // Forwards the progress of a local database deletion; missing flags default to
                    // false and progress to 0.
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    DateTime? sidstslettet = ComUtil.NullableValue<DateTime>(node, "sidstslettet", DateTime.MinValue);
                    Boolean udfoert = ComUtil.Value(node, "udfoert", false);
                    Boolean igang = ComUtil.Value(node, "igang",false);
                    Boolean fejl = ComUtil.Value(node, "fejl", false);
                    Double progress = ComUtil.Value(node, "progress", 0D);
                    
                    ClientAdminstration.setYdernrSlettetLokalDatabase(ydernr,sidstslettet,initialer, udfoert,igang,fejl,progress);
                    return 0;
                }
                else if (nodeName.Equals("ydernrbenytterreduceretdata"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    DateTime? sidstaendret = ComUtil.NullableValue<DateTime>(node, "sidstaendret", DateTime.MinValue);
                    Boolean benytterreduceretdata = ComUtil.Value(node, "benytterreduceretdata", false);
                    ClientAdminstration.setYdernrBenytterReduceretData(ydernr, sidstaendret, initialer, benytterreduceretdata);
                    return 0;
                }
                else if (nodeName.Equals("adviserompraksisoptioner"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    // Clicking the popup opens administration in the klinikopsaetning context for
                    // that ydernr; 20 is passed as the popup timeout.
                    dk.dalvilix.Status.StatusPopup.ShowInformation("Praksis opsætning", "Den dataansvarlige læge for ydernummeret skal foretage nogle opsætninger i Sentinel.\n\nKlik her hvis du er dataansvarlig læge.",
                        20, new EventHandler((s, e) =>
                        {
                            administrer5("", ydernr, initialer, "", System.Enum.GetName(typeof(AdminContext), AdminContext.klinikopsaetning));
                        }));
                }
                else if (nodeName.Equals("regeltilmeldingaendret"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    ClientAdminstration.regelTilmeldingAendret(ydernr);
                    return 0;
                }
                else if (nodeName.Equals("udfoerkommando"))
                {
                    String interfacetoken = ComUtil.Value(node, "interfacetoken", "");
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    String egenlaegeydernr = ComUtil.Value(node, "egenlaegeydernr", "");
                    String egenlaegeinitialer = ComUtil.Value(node, "egenlaegeinitialer", "");
                    String cpr = ComUtil.Value(node, "cpr", "");
                    String kommandokode = ComUtil.Value(node, "kommandokode", "");
                    // Command sent by the server and run here on the GUI thread; its 0 or 10
                    // becomes the return value.
                    return gui_udfoerKommando(interfacetoken, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandokode);
                }
                else if (nodeName.Equals("adminstrer"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    String cpr = ComUtil.Value(node, "cpr", "");
                    String kontekst = ComUtil.Value(node, "kontekst", "");
                    // Unlike administrer5, this opens the window directly, with no delay, since
                    // gui_reply already runs on the GUI thread.
                    gui_ShowAdministration5(ydernr, initialer, cpr, ParseAdminContext(kontekst));
                }
                else if (nodeName.Equals("keepalivelocal"))
                {
                    // Local timer tick: sends a KeepAlive to the server; see sendKeepAlive.
                    sendKeepAlive();
                }
                else if (nodeName.Equals("keepalive"))
                {
                    // The server reports the client status directly, 1 when the field is absent.
                    // If the server token fails to parse, the previous token is kept.
                    clientStatus.Value = ComUtil.Value(node, "Status", 1);
                    try
                    {
                        String servertoken = ComUtil.Value(node, "ServerToken", "");
                        if (!String.IsNullOrEmpty(servertoken))
                            serverToken = Sentinel.Interfaces.SQI.SQIToken.Parse(servertoken);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (nodeName.Equals("helloclient"))
                {
                    Logs.doTryLog("Kontaktet af Lokal Server", LogSeverity.Information);
                }
                else if (nodeName.Equals("projectschanged"))
                {
                    // Several change notices only refresh parts of the administration window.
                    ClientAdminstration.refresh();
                }
                else if (nodeName.Equals("waitingprojectschanged"))
                {
                    ClientAdminstration.refresh();
                }
                else if (nodeName.Equals("finishprojectschanged"))
                {
                    ClientAdminstration.refreshFinish();
                }
                else if (nodeName.Equals("lastsuccessfullupdatechanged"))
                {
                    ClientAdminstration.refreshSidsteOpdatering();
                }
                else if (nodeName.Equals("triggedproject"))
                {
                    // The project XML is the first child; each triggered project opens a popup.
                    XmlNode xmlNode = node.ChildNodes[0];                    
                    Logs.doTryLog("Projekt trigget", LogSeverity.Information);
                    dowaitingProject(xmlNode);
                }
                else if (nodeName.Equals("edittriggedproject"))
                {
                    XmlNode xmlNode = node.ChildNodes[0];
                    // Looks up Besvaret in the first answer record. 0 or missing opens the project
                    // as waiting; anything else opens it as an update of an answered project.
                    if (ComUtil.FieldValue(XmlUtil.Node(xmlNode, "ProjectData/ProjectAnswer/DataRecords/DataRecord[1]"), "Besvaret", 0, null) == 0)                    
                        dowaitingProject(xmlNode);                    
                    else doUpdateProject(xmlNode);
                }
                else if (nodeName.Equals("previewtriggedproject"))
                {
                    XmlNode xmlNode = node.ChildNodes[0];
                    // previewid defaults to -1.
                    ClientAdminstration.gui_PreviewPopup(ComUtil.Value(node, "previewid", -1, null), xmlNode, CreateClientContext());
                }
                else if (nodeName.Equals("projects"))
                {
                    // Reads registered and not registered projects for the administration window.
                    // usersContext's project list is refreshed only when the normalized ydernr and
                    // trimmed initialer match the current user, so replies for other users do not
                    // replace it.
                    XmlNode projectnode = node.ChildNodes[0];                    
                    String ydernr = ComUtil.NormalizeYdernr(ComUtil.Value(node, "ydernr", ""));
                    String initialer = ComUtil.Value(node, "initialer", "").Trim();

                    // Each SentinelProject element becomes a SentinelProjectType read with its own
                    // context.
                    List<SentinelProjectType> RegisteredProjects = projectnode.SelectNodes("RegisteredProjects/Project/SentinelProject").Cast<XmlElement>().Select((pn) => SentinelProjectType.Create(pn, GetReadContext())).ToList();
                    List<SentinelProjectType> NotRegisteredProjects = projectnode.SelectNodes("NotRegisteredProjects/Project/SentinelProject").Cast<XmlElement>().Select((pn) => SentinelProjectType.Create(pn, GetReadContext())).ToList();
                    ClientAdminstration.setProjects(RegisteredProjects, NotRegisteredProjects);
                    User user=new User {Ydernr=ydernr,Init=initialer};
                    if(user.Equals(usersContext.CurrentUser))                    
                         usersContext.RefreshCurrentProjets(RegisteredProjects);                    
                }
                else if (nodeName.Equals("waitingprojects"))
                {
                    XmlNode projectnode = ComUtil.Node(node, "WaitingProjects");
                    Boolean reducedinfo = ComUtil.Value(node, "reducedinfo", false);
                    ClientAdminstration.setWaitingProjects(projectnode);
                }
                else if (nodeName.Equals("actueltransfermode"))
                {
                    XmlNode projectModeNode = node.ChildNodes[0];
                    ClientAdminstration.setActuelTransferMode(projectModeNode);
                }
                else if (nodeName.Equals("replysettransfermode"))
                {
                    // Confirms a saved transfer mode with a message box over the administration
                    // window.
                    MessageBoxEx.Show(ClientAdminstration.GetAdminForm(), "Overførselsmåde gemt !", "Gem", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (nodeName.Equals("advis_ventende_projekter"))
                {
                    // Opens administration for ydernr and initialer through administrer with an
                    // empty ClientIdentifier, so the window is shown locally.
                    String ydernr = node.SelectSingleNode("ydernr").InnerText;
                    String initialer = node.SelectSingleNode("initialer").InnerText;
                    administrer("", ydernr, initialer);
                }
                else if (nodeName.Equals("advis_ventende_projekter_for_cpr"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    String cpr = ComUtil.Value(node, "cpr", "");
                    Int32 countYdernr = ComUtil.Value(node, "countYdernr", 0);
                    Int32 countInitialer = ComUtil.Value(node, "countInitialer", 0);
                    // Shows a clickable summary only when the ydernr count is positive. For
                    // example, countInitialer 2 and countYdernr 5 read as 2 for the initials and 5
                    // in total. A click runs OnAdministrer with the three values.
                    if (countYdernr > 0)
                    {
                        dk.dalvilix.Status.StatusPopup.ShowInformation("Ventende registreringer", "Der ligger ventende registreringer for: " + cpr + ".\n"
                            + countInitialer + " for " + initialer + ", og " + countYdernr + " totalt for " + ydernr + ".\nKLIK på denne besked for at se en liste .....",
                            20, MapEventHandler.create(new EventHandler(OnAdministrer), new string[] { "ydernr", "initialer", "cpr" }, new object[] { ydernr, initialer, cpr }));

                    }
                }
                else if (nodeName.Equals("notification"))
                {
                    string header = node.SelectSingleNode("header").InnerText;
                    string text = node.SelectSingleNode("text").InnerText;
                    // Generic notification built from header and text elements.
                    dk.dalvilix.Status.StatusPopup.ShowInformation(header, text);
                }
                else if (nodeName.Equals("projectsforupdate"))
                {
                    // Both the projects-for-update and disabled-projects messages pass their first
                    // child to the same window method.
                    ClientAdminstration.setProjectsForUpdate(node.ChildNodes[0]);
                }
                else if (nodeName.Equals("projectsdisabled"))
                {
                    ClientAdminstration.setProjectsForUpdate(node.ChildNodes[0]);
                }
                else if (nodeName.Equals("runonclient"))
                {
                    // Fills a fresh client context from the Context element and evaluates the
                    // Script element with it, so the script can reach the services registered in
                    // CreateClientContext.
                    XmlElement context = ComUtil.Element(node, "Context");
                    Context cx = CreateClientContext();
                    dk.dalvilix.Util.XmlUtil.ReadDictionary(cx, context);
                    XmlUtil.ScriptValue(ComUtil.Element(node, "Script"), cx);                    
                }

                else if (nodeName.Equals("praksissamtykke"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    DateTime? sidstaendret = ComUtil.NullableValue<DateTime>(node, "sidstaendret", DateTime.MinValue);
                    Boolean samtykke = ComUtil.Value(node, "samtykke", false);
                    ClientAdminstration.PraksisSamtykke(ydernr, samtykke);                    
                    return 0;
                }

                else if (nodeName.Equals("adviserompraksissamtykke"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    String initialer = ComUtil.Value(node, "initialer", "");
                    // A warning with timeout 120; clicking it opens administration in the
                    // praksissamtykke context and hides the popup.
                    dk.dalvilix.Status.StatusPopup.ShowWarning("Praksis samtykke", "Der er ændret på vilkårende for brug af Sentinel.\n\nDen dataansvarlige læge for ydernummeret skal angive samtykke til brug af Sentinel.\n\nKlik her hvis du er dataansvarlig læge.",
                        120, new EventHandler((s, e) =>
                        {
                            administrer5("", ydernr, initialer,"",System.Enum.GetName(typeof(AdminContext), AdminContext.praksissamtykke));
                            dk.dalvilix.Status.StatusPopup.HideStatus();
                        }), true);
                }
                else if (nodeName.Equals("adviseromtjekdatabehandleraftale"))
                {
                    String ydernr = ComUtil.Value(node, "ydernr", "");
                    // Checks the agreement on the default job queue, off the GUI thread. Only an
                    // explicit false shows the warning, whose click opens a web page in the
                    // default browser; null or an error shows nothing.
                    String initialer = ComUtil.Value(node, "initialer", "");
                    ((JobQueue<int>)JobQueue.Default).AsyncExec<Boolean?>(() =>
                    {
                        return DALVILIX.Common.Services.InternalServices.ExternYdernr2Databehandleraftaler(ydernr,false);
                    }, false).OnFinished((o, dba_ok, ex) =>
                    {
                        if (dba_ok == false)
                        {
                            dk.dalvilix.Status.StatusPopup.ShowWarning("Ny Databehandleraftale", "Der er en ny databehandleraftale.\n\nDen dataansvarlige læge for ydernummeret skal underskrive denne for at benytte Sentinel.\n\nKlik her hvis du er dataansvarlig læge.",30
                                , new EventHandler((s, e) =>
                                {
                                    Process.Start("https://portal.example/nemid_login/");
                                    dk.dalvilix.Status.StatusPopup.HideStatus();
                                }),false);
                        }
                    });                    
                }
            }//do          
           
            while (false);

            return 0;
        }

        /// <summary>
        /// The runtime and read contexts are both a SubContext layered over a new client context.
        /// </summary>
        private IDictionary GetRuntimeContext()
        {
            return CreateClientSubContext();
        }

        private IDictionary GetReadContext()
        {
            return CreateClientSubContext();
        }

        private IDictionary CreateClientSubContext()
        {
            Context cx = CreateClientContext();
            return new SubContext(null, cx, true);
        }      

        /// <summary>
        /// Registers this object under each interface it implements, plus the tool panel, the users
        /// context and a SentinelClientService wrapping the same context. Scripts, tools and popups
        /// can then look up services by type.
        /// </summary>
        private Context CreateClientContext()
        {

            Context cx = new Context();
            cx.AddService(typeof(Sentinel.Client), this);
            cx.AddService(typeof(SentinelLib.ToolPanel.ToolPanel), toolPanel);
            cx.AddService(typeof(UsersContext), usersContext);
            cx.AddService(typeof(ISentinelInterfaceInternal), this);
            cx.AddService(typeof(IAsyncReply), this);
            cx.AddService(typeof(IGuiExecuterCallback), this);
            cx.AddService(typeof(IClientService), this);

            ISentinelClientService clientService = new SentinelClientService(cx);
            cx.AddService(typeof(ISentinelClientService), clientService);            
            cx.AddService(typeof(ISentinelCommonService), clientService);            
                                   
            return cx;

        }

        /// <summary>
        /// Services that scripts and tools reach through the client context; it keeps that context
        /// to look up Client and UsersContext.
        /// </summary>
        private class SentinelClientService : ISentinelClientService, ISentinelCommonService
        {
            Context clientContext;

            public SentinelClientService(Context clientContext)
            {
                this.clientContext = clientContext;
            }

            /// <summary>
            /// Calls the one-time-login web service at service_url. When both user and password are
            /// given, it adds a Basic header with the base64 of user:password; for example, user a
            /// and password b give Basic YTpi. All call parameters except the credentials are
            /// logged.
            /// </summary>
            public String GetOneTimeLogin(String service_url, String auth_user, String auth_password, String healthcare_cpr, String orgid, String orgtype, String patientcpr, String patientprocess, String externalsystem, String client_ip)
            {
                SentinelLib.Integration.Clients.com.ibm.dk.sharedcare.portal.webservices.OneTimeLogin.OneTimeLogin otl = new SentinelLib.Integration.Clients.com.ibm.dk.sharedcare.portal.webservices.OneTimeLogin.OneTimeLogin();
                otl.Url = service_url;
                if (auth_user != null && auth_password != null)
                {
                    otl.PreAuthenticate = true;
                    String svcCredentials = "Basic " + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(auth_user + ":" + auth_password));
                    otl.AddHttpHeader("Authorization", svcCredentials);
                }

                dk.welvelio.Log.Logs.doTryLog(LogSeverity.Information, "SentinelClientService.GetOneTimeLogin(healthcare_cpr={0}, orgid={1}, orgtype={2}, patientcpr={3}, patientprocess={4}, externalsystem={5}, client_ip={6}", new object[] { healthcare_cpr, orgid, orgtype, patientcpr, patientprocess, externalsystem, client_ip });
                return otl.GetOneTimeLogin(healthcare_cpr, orgid, orgtype, patientcpr, patientprocess, externalsystem, client_ip);
            }           
            
        	public Version GetVersion()
            {
                Version thisVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return thisVersion;
            }            
            

            /// <summary>
            /// Forwards to the singleton with an empty ClientIdentifier, so the event is queued and
            /// 0 is returned.
            /// </summary>
            public Int32 registrerHaendelse4(String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData)
            {
                return Client.getInstance().registrerHaendelse4("", haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, haendelsesKode, haendelsesData);
            }

            /// <summary>
            /// Combines the database id from the server token (or a fallback text), a trimmed token
            /// downloaded from service_url and the session id into an encrypted report token.
            /// </summary>
            public String GetReportLogin(String service_url, String ydernr, String initialer, String cpr, String rapport)
            {
                String dbid = clientContext.GetService<Client>().serverToken.ParamValue<String>("DB_Id", "UKENDT_DB_Id");                
                // Downloads synchronously; a failure throws to the caller.
                String rapporttoken = (new WebClient()).DownloadString(service_url).Trim();
                String sessionid = DivUtil.GetSessionsId().Trim();
                return dk.dalvilix.Cryptography.CryptUtils.EncryptRapportToken(dbid, ydernr, initialer, rapporttoken, sessionid, cpr, rapport);
            }

            /// <summary>
            /// Needs a logged-in user. It fetches a one-time token and builds query parameters with
            /// LoginId as ydernr_initialer, e.g. 012345_AB, plus its encrypted form. It encrypts
            /// the whole query and asks the service for the final URL. Any error shows a popup and
            /// returns destination_url unchanged.
            /// </summary>
            public String GetOneTimeLoginUrl(String service_url, String destination_url)
            {
                try
                {
                    UsersContext usersContext = clientContext.GetService<UsersContext>();
                    if (usersContext == null)
                        throw new Exception("Kan ikke finde UserContext");

                    if (usersContext.CurrentUser == null)
                        throw new Exception("Der er ikke logget en bruger ind i Sentinel");

                    User user = usersContext.CurrentUser;

                    SentinelLib.dk.dalvilix.integration.services.onetimelogin.Integration integration = new SentinelLib.dk.dalvilix.integration.services.onetimelogin.Integration();
                    integration.Url = service_url;

                    String OneTimeLoginToken = integration.GetOnetimeLoginToken();

                    System.Collections.Specialized.NameValueCollection param = new System.Collections.Specialized.NameValueCollection();
                    param["LoginToken"] = OneTimeLoginToken;
                    param["LoginType"] = 5.ToString();
                    param["LoginId"] = user.Ydernr + "_" + user.Init;
                    param["Credentials"] = DALVILIX.Common.UrlCrypt.UrlCrypt.Encrypt(param["LoginId"]);

                    String credentials = DALVILIX.Common.UrlCrypt.UrlCrypt.Encrypt(DALVILIX.Common.UrlCrypt.UrlCrypt.ToQueryParams(param));


                    String application_name = "Sentinel";
                    return integration.GetOnetimeLoginUrl(destination_url, application_name, credentials);
                }
                catch (Exception e)
                {
                    dk.dalvilix.Status.StatusPopup.ShowError("Fejl i logind til eksternt system", e.Message);
                    return destination_url;
                }

            }
        }

        /// <summary>
        /// Remote entry for server messages. It queues gui_reply on the GUI thread and returns 0
        /// without waiting, so the server's call is not held up by message handling. Only a failure
        /// to queue is logged and rethrown.
        /// </summary>
        public int reply(String reply)
        {
            try
            {
                Delegate d = new ReplyDelegate(gui_reply);
                object[] param = new object[] { reply };
                //Det er helt bevidst der er GuiJobs.BeginInvoke
                GuiJobs.BeginInvoke(d, param);                    

            }
            catch (Exception e)
            {
                dk.welvelio.Log.Logs.doTryLog("Klient::reply --> " + e.ToString(), LogSeverity.Error);
                throw e;
            }
            return 0;
        }
     
        /// <summary>
        /// Brings up any open project popups; when none reports activation, opens administration in
        /// the opsaetning context.
        /// </summary>
        public void gui_admin()
        {
            if (!gui_activatePopups())
            {             
                gui_ShowAdministration5(null, null, null,AdminContext.opsaetning);
            }
        }

        /// <summary>
        /// Activates every popup and returns true if any Activate returned true; |= does not
        /// short-circuit, so every popup is visited.
        /// </summary>
        private bool gui_activatePopups()
        {
            bool rv = false;
            foreach( var popup in popups)
            {
                rv |= popup.Activate();
            }
            return rv;
        }

        private IAsyncRes<bool> activatePopupsAsync()
        {
            return GuiJobs.AsyncExec(() => gui_activatePopups(), false);
        }

        private void statusClicked()
        {
            dk.dalvilix.Status.StatusPopup.HideStatus();
        }

        void goOffline()
        {
        }

        /// <summary>
        /// Open project popups: dowaitingProject and doUpdateProject add them, and gui_popupclosing
        /// removes them.
        /// </summary>
        private HashSet<PopupControl> popups = new HashSet<PopupControl>();

        /// <summary>
        /// Popup answers are posted like any other command.
        /// </summary>
        protected IAsyncRes<Int32> popupsendanswer(PopupControl popupcontrol, string xml)
        {
            return rlsipostCommand<Int32>(xml);
        }
        /// <summary>
        /// The host stops blinking once the last popup has closed.
        /// </summary>
        protected void gui_popupclosing(PopupControl popupcontrol)
        {
            popups.Remove(popupcontrol);
            if(popups.Count==0)
                appContext.StopBlink();
        }        

        /// <summary>
        /// Fire-and-forget request: it builds a command and posts it, and any answer arrives later
        /// through gui_reply rather than through a returned result.
        /// </summary>
        public void getWaitingProjects(String ydernr, String initialer, String cpr,Boolean inklIkkeTilmeldte, Boolean inklLukkede, Boolean reducedinfo)
        {
            var doc = ComUtil.makeSimpleCommand("getwaitingprojects", new String[]{"ydernr","initialer","cpr","inklikketilmeldte","inkllukkede"},new Object[]{ydernr,initialer,cpr,inklIkkeTilmeldte,inklLukkede});
            // reducedinfo is added as a parameter only when true.
            if (reducedinfo)
                ComUtil.addParameter(doc, "reducedinfo", true);            
            rlsipostCommand<Object>(doc.OuterXml);
        }

        public void editTriggedProject(String projektnavn, String db_id, Int32 s_id)
        {
            var doc = ComUtil.makeSimpleCommand("edittriggedproject", new String[] { "projektnavn", "db_id", "s_id" }, new Object[] { projektnavn, db_id, s_id });
            rlsipostCommand<Object>(doc.OuterXml);
        }

        public void previewTriggedProject(Int32 previewId, String projektnavn, String db_id, Int32 s_id)
        {
            var doc = ComUtil.makeSimpleCommand("previewtriggedproject", new String[] { "previewId", "projektnavn", "db_id", "s_id" }, new Object[] { previewId, projektnavn, db_id, s_id });
            rlsipostCommand<Object>(doc.OuterXml);
        }

        
        public void getActuelTransferMode(String ydernr)
        {
            var doc = ComUtil.makeSimpleCommand("getactueltransfermode",new String[]{"ydernr"},new Object[]{ydernr});
            rlsipostCommand<Object>(doc.OuterXml);
        }

        public void setTransferMode(String ydernr, String initialer, int mode)
        {
            var doc = ComUtil.makeSimpleCommand("settransfermode", new String[] { "ydernr", "initialer", "maade" }, new Object[] { ydernr, initialer, mode });
            // mode is sent under the name maade.
            rlsipostCommand<Object>(doc.OuterXml);
        }

        public void getProjects(String ydernr, String initialer)
        {
            XmlDocument doc=CreateGetProjectsRequest(ydernr, initialer, false);
            rlsipostCommand<Object>(doc.OuterXml);

        }

        /// <summary>
        /// tilladydernrrelateret is false for the administration window and true for the SQI
        /// project list request.
        /// </summary>
        private static XmlDocument CreateGetProjectsRequest(string ydernr, string initialer, Boolean tilladydernrrelateret)
        {
            return ComUtil.makeSimpleCommand("getprojects", new String[] { "ydernr", "initialer", "tilladydernrrelateret" }, new Object[] { ydernr, initialer, tilladydernrrelateret });
        }

        public void TilmeldProjekt(String projectname, String ydernr, String initialer)
        {
            var doc = ComUtil.makeSimpleCommand("setProject", new String[] { "projectname", "ydernr", "initialer" }, new Object[] { projectname, ydernr, initialer });
            rlsipostCommand<Object>(doc.OuterXml);
        }
        public void FrameldProjekt(String projectname, String ydernr, String initialer)
        {
            var doc = ComUtil.makeSimpleCommand("subProject", new String[] { "projectname", "ydernr", "initialer" }, new Object[] { projectname, ydernr, initialer });
            rlsipostCommand<Object>(doc.OuterXml);
        }
      
        /// <summary>
        /// Opens a popup for a waiting project and starts the host's blinking. When PopupDelay is
        /// positive, a background worker waits that many milliseconds and then activates all popups
        /// on the GUI thread.
        /// </summary>
        public void dowaitingProject(XmlNode waitingproject)
        {
            // Each popup gets its own client context.
            PopupControl popupcontrol = new PopupControl(CreateClientContext());
            popups.Add(popupcontrol);
            appContext.StartBlink();
            popupcontrol.showProject(waitingproject, popupsendanswer, gui_popupclosing); 

    		int popupDelayMs = Props.GetInt("PopupDelay", 0);
    		if(popupDelayMs > 0)
    		{    			
    			System.ComponentModel.BackgroundWorker AccessThread = new System.ComponentModel.BackgroundWorker();
    			AccessThread.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate(object asender, System.ComponentModel.DoWorkEventArgs aearg) {                	
					Thread.Sleep(TimeSpan.FromMilliseconds( popupDelayMs ));
					activatePopupsAsync();
    			});
    			AccessThread.RunWorkerAsync();    			
    		} 
        }

        /// <summary>
        /// Same as dowaitingProject, but opens the project with false as the extra flag; gui_reply
        /// uses it for projects already answered.
        /// </summary>
        public void doUpdateProject(XmlNode project)
        {
            PopupControl popupcontrol = new PopupControl(CreateClientContext());
            popups.Add(popupcontrol);
            appContext.StartBlink();
            popupcontrol.showProject(project, popupsendanswer, gui_popupclosing, false);

            int popupDelayMs = Props.GetInt("PopupDelay", 0);
            if (popupDelayMs > 0)
            {
                System.ComponentModel.BackgroundWorker AccessThread = new System.ComponentModel.BackgroundWorker();
                AccessThread.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate(object asender, System.ComponentModel.DoWorkEventArgs aearg)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(popupDelayMs));
                    activatePopupsAsync();
                });
                AccessThread.RunWorkerAsync();
            }  
        }

        public void GetProjectsForUpdate(String aYderNr, String aInitialer, String aCprNr)
        {
            // Both of these requests always ask for reduced info.
            var doc = ComUtil.makeSimpleCommand("GetProjectsForUpdate", new string[] { "ydernr", "initialer", "cprnr","reducedinfo" }, new Object[] { aYderNr, aInitialer, aCprNr,true });
            rlsipostCommand<Object>(doc.OuterXml);
        }

        public void GetProjectsDisabled(String aYderNr, String aInitialer, String aCprNr)
        {
            var doc = ComUtil.makeSimpleCommand("GetProjectsDisabled", new string[] { "ydernr", "initialer", "cprnr","reducedinfo" }, new Object[] { aYderNr, aInitialer, aCprNr,true });
            rlsipostCommand<Object>(doc.OuterXml);
        }

        /// <summary>
        /// Posts only the root element's XML of the given command.
        /// </summary>
        public void UpdateProjectDisabled(XmlDocument updateCommand)
        {
            rlsipostCommand<Object>(updateCommand.DocumentElement.OuterXml); 
        }


        /*************** metoder til at teste forbindelse til serveren ******/
        public void checkConnectionToServer(System.Timers.Timer aTimer)
        {
            // Called on each timer tick. It keeps the interval at keepAliveTimeout seconds, e.g. 5
            // gives 5000 ms, then starts a local check.
            if (keepAliveTimeout * 1000 != aTimer.Interval)
            {
                aTimer.Interval = keepAliveTimeout * 1000;
            }
            sendCheckConnection();
        }

        /// <summary>
        /// Feeds an encrypted KeepAliveLocal message into gui_reply on the GUI thread, as if it
        /// came from the server; gui_reply then calls sendKeepAlive. A failure sets comError.
        /// </summary>
        private void sendCheckConnection()
        {
            if (!ShouldStop.Value)
            {
                try
                {
                    string localCommand = ComUtil.makeSimpleCommand("KeepAliveLocal",null, null).OuterXml;
                    localCommand=dk.dalvilix.Cryptography.CryptUtils.Encrypt(localCommand);
                    Delegate d = new ReplyDelegate(gui_reply);
                    object[] param = new object[] { localCommand };
                    GuiJobs.Invoke(d, param);
                }
                catch (Exception e)
                {
                    dk.welvelio.Log.Logs.doTryLog("Klient::sendCheckConnection --> " + e.ToString(), LogSeverity.Error);
                    clientStatus.Value=Constants.comError;
                }

            }

        }

        /// <summary>
        /// Allows one KeepAlive in flight; its start time lets a stuck one be detected.
        /// </summary>
        ThreadSafeBool sendingKeepAlive = new ThreadSafeBool();
        DateTime sendingKeepAliveStart = DateTime.Now;
        /// <summary>
        /// Posts KeepAlive at high priority with error value 1. An error or a comError reply sets
        /// comError, and the flag is cleared when the post finishes. While an earlier KeepAlive has
        /// been pending for more than 20 seconds, each further tick sets comError instead of
        /// sending.
        /// </summary>
        private void sendKeepAlive()
        {
            if( sendingKeepAlive.TrySet(true) )             
            {
                sendingKeepAliveStart = DateTime.Now;
                string[] kolonner = { "ClientIdentifier" };
                Object[] data = { ThisClientIdentifier };

                XmlDocument doc = ComUtil.makeSimpleCommand("KeepAlive", kolonner, data);
                ((IAsyncEvent<Int32>)rlsipostCommand<Int32>(doc.OuterXml, ServerJobPriority.High, 1)).finished += (s, r, e) =>
                {
                    if (e != null)
                        clientStatus.Value = Constants.comError;
                    else if (r == Constants.comError)
                        clientStatus.Value = Constants.comError;

                    sendingKeepAlive.Value = false;
                };
            }
            else if( sendingKeepAliveStart.AddSeconds(20)<DateTime.Now)
                clientStatus.Value = Constants.comError;

        }

        /// <summary>
        /// Turns the stored status into the code shown to the user and sets the text. The server
        /// counts as silent after three keep-alive periods without a message, e.g. 15 seconds for
        /// 5, and silence turns OK into a warning. NoUsers, Checking, 0 and unknown codes map to
        /// checkComWarning, and DataIgnored to checkComTurnedOff. The other three pass through,
        /// comError being logged on every call; the stored status is not changed.
        /// </summary>
        public int checkClientStatus()
        {
            Int32 currentClientStatus = (int)clientStatus;
            Boolean reply = false;
            DateTime keepalivetimeoutPassed = DateTime.Now.AddSeconds((-keepAliveTimeout*3));
            if (lastReplyFromLocalServer < keepalivetimeoutPassed)
            {
                reply = true;
            }
            switch( currentClientStatus )
            {
                case Constants.comConnecting:
                    clientStatusText = "Opretter forbindelse til server";                    
                    break;

                case 0:
                    clientStatusText = "Ukendt klient status!";
                    currentClientStatus = Constants.checkComWarning;
                    break;


                case Constants.comError:
                    clientStatusText = "Alvorlig fejl, ingen forbindelse til Sentinel Lokal Server!";
                    Logs.doTryLog("Alvorlig fejl i klient: Ingen forbindelse til Sentinel Lokal Server", LogSeverity.Error);
                    break;

                case Constants.ComErrorNotReg:
                    clientStatusText = "Klient ikke registreret hos Sentinel Lokal Server!";
                    break;

                case Constants.checkComNoUsers:
                    if (reply)
                    {
                        clientStatusText = "Ingen popup vil fremkomme, da Sentinel Lokal Server IKKE kan se Sentinelklienten!";
                    }
                    else
                    {
                        clientStatusText = "Ingen popup vil fremkomme, da der ikke er logget bruger paa Sentinelklienten!";
                    }
                    currentClientStatus = Constants.checkComWarning;
                    break;

                case Constants.checkComDataIgnored:
                    clientStatusText = "Datafangst er aktivt slået fra, så data bliver blokkeret og der behandles og gemmes derfor ingen data!";
                    currentClientStatus = Constants.checkComTurnedOff;
                    break;

                case Constants.checkComChecking:
                    clientStatusText = "Sentinelklienten checker forbindelsen til Sentinel Lokal Server!";
                    currentClientStatus = Constants.checkComWarning;
                    break;

                case Constants.checkComOk:
                    if (reply)
                    {                        
                        clientStatusText = "Ingen popup vil fremkomme, da Sentinel Lokal Server IKKE kan se Sentinelklienten!";
                        currentClientStatus = Constants.checkComWarning;                        
                    }
                    else
                    {
                        clientStatusText ="Sentinelklienten ok";
                    }
                    break;

                default:                                      
                    clientStatusText = "Ukendt check status?";
                    currentClientStatus = Constants.checkComWarning;                    
                    break;

            }
            return currentClientStatus;
        }

        /*************** metoder til genetablering af forbindelse til serveren ******/
        public String getStatusText()
        {
            return (clientStatusText);
        }

        /// <summary>
        /// Blocking re-registration. On comOK the status becomes checkComChecking, the remote log
        /// and properties are set up again, and that code is returned.
        /// </summary>
        public Int32 ReConnectToServer()
        {
            // The result is kept apart: a keep-alive reply may set clientStatus while the remote log is set up.
            Int32 status = RegisterClient();
            // Stored first, so a failed registration leaves its raw code, e.g. ComErrorNotReg, as
            // the status.
            clientStatus.Value = status;
            if (status == Constants.comOK)
            {
                clientStatus.Value = status = Constants.checkComChecking;
                CreateRemoteLogAndProperties();                				
            }

            return status;
        }

        /// <summary>
        /// Starts a broadcast search for servers; an empty ydernr means the first server found is
        /// taken. Results come back on another thread and are moved to the GUI thread.
        /// </summary>
        public void FindLocalServer(String ydernr)
        {
            if (ydernr != null && ydernr.Length > 0)
            {
                // Normalized so it can be compared with the servers' ydernumre.
                this.ydernr = ComUtil.NormalizeYdernr(ydernr);
            }
            else this.ydernr = null;

            SetFirewallRules();
            fs = new Sentinel.BroadCast.FindServers(ReadClientPort() - 1, Props.GetInt(Constants.MaxClientSessionsPropName, 1), 1000);
            fs.BeginSearch(9052, new Sentinel.BroadCast.FindServersSuccessDelegate(FindServersSuccess), new Sentinel.BroadCast.FindServersFailureDelegate(FindServersFailureAsync));

        }

        /// <summary>
        /// Hands the list to gui_FindServersSuccess on the GUI thread without waiting.
        /// </summary>
        private void FindServersSuccess(List<Sentinel.BroadCast.Servers> serverList)
        {
            Delegate d = new Sentinel.BroadCast.FindServersSuccessDelegate(gui_FindServersSuccess);
            object[] param = new object[] { serverList };
            GuiJobs.BeginInvoke(d, param);
        }

        /// <summary>
        /// Stops the search, then picks a server: with a ydernr, the first one whose ydernumre
        /// equals it; without one, the first in the list. One server with no match asks the user to
        /// start a server, and several with no match ask for a ydernr. The chosen host and port are
        /// stored as properties, then connecting starts.
        /// </summary>
        private void gui_FindServersSuccess(List<Sentinel.BroadCast.Servers> serverList)
        {

            fs.StopListen();

            int serverCount = serverList.Count;
            if (serverCount > 0)
            {
                int idx = 0;
                Boolean found = false;
                if (ydernr != null && ydernr.Length > 0)
                {
                    for (int ic = 0; ic < serverCount; ic++)
                    {

                        if (serverList[ic].ydernumre != null && serverList[ic].ydernumre.Equals(ydernr))
                        {
                            found = true;
                            idx = ic;
                            break;
                        }
                    }
                }
                else
                    found = true;

                if (serverCount == 1 && found == false)
                { FindLocalServersAsync(-1, "Der er IKKE fundet Servere!", "Start Server og søg igen."); return; }

                if (serverCount > 1 && found == false)
                { FindLocalServersAsync(1, "- Der er fundet flere Servere!", "Angiv ydernummer som ønskes anvendt fra Klient og søg igen:"); return; }

                // Stored where StartConnecting reads its host and port.
                Props.Add(Constants.localServerHostPropName, serverList[idx].ipAddress);
                Props.Add(Constants.localServerPortPropName, serverList[idx].port.ToString());
                StartConnecting();
            }
            else { FindLocalServersAsync(-1, "Der er IKKE fundet Servere!", "Start Server og søg igen."); }
        }

        private void FindServersFailureAsync(Int32 errorCode)
        {
            Action act = () =>
            {
                gui_FindServersFailure(errorCode);
            };
            GuiJobs.AsyncExec(act, false);
        }

        /// <summary>
        /// Codes -1 and -2 open the search dialog with the none-found message; other codes only
        /// stop the search.
        /// </summary>
        private void gui_FindServersFailure(Int32 errorCode)
        {
            fs.StopListen();

            Props.GetProps();
            switch (errorCode)
            {
                case -2:
                case -1:
                    { FindLocalServersAsync(-1, "Der er IKKE fundet Servere!", "Start Server og søg igen."); break; }
            }

        }

        /// <summary>
        /// Socket client callbacks; they only log, and only when LogSocketRemoting is true.
        /// </summary>
        public void Created(dk.welvelio.Sockets.Remoting.BaseTlgClient client)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("Created", LogSeverity.Notice); }
        }

        public void Connected(dk.welvelio.Sockets.Remoting.BaseTlgClient client)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("Connected", LogSeverity.Notice); }

        }
        public void TlgTransferred(dk.welvelio.Sockets.Remoting.BaseTlgClient client, dk.welvelio.Sockets.Remoting.Tlgs.Tlg tlg)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("TlgTransfered", LogSeverity.Notice); }

        }
        public void TlgReceived(dk.welvelio.Sockets.Remoting.BaseTlgClient client, dk.welvelio.Sockets.Remoting.Tlgs.Tlg tlg)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("TlgReceived", LogSeverity.Notice); }

        }
        public void Disconnected(dk.welvelio.Sockets.Remoting.BaseTlgClient client)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("Disconnected", LogSeverity.Notice); }

        }
        public void Closed(dk.welvelio.Sockets.Remoting.BaseTlgClient client)
        {
            if (LogSocketRemoting.GetValue())
            { dk.welvelio.Log.Logs.doTryLog("Closed", LogSeverity.Notice); }

        }

        /// <summary>
        /// Version 6 adds kommentarer to the version 5 lab row.
        /// </summary>
        public int indsaetAnalyse6(string interfaceToken, string ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr,
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, String producent, int _operator, string vaerdi, string enhed, string refFra, string refTil, string refText, string abnorm, string proevetagningsTidspunkt, string kommentarer)
        {
            inJobs.AsyncNestedExec<Int32>(() => in_indsaetAnalyse6(interfaceToken, ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, producentKode, producent, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm, proevetagningsTidspunkt, kommentarer));
            return 0;
        }

        private IAsyncRes<Int32> in_indsaetAnalyse6(string interfaceToken, string ClientIdentifier, string lokalid, string haendelsestidspunkt, string ydernr, string initialer, string egenlaegeydernr,
            string egenlaegeinitialer, string cpr, string kode, string kodeansvarlig, String kodebetydning, String producentKode, String producent, int _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm, String proevetagningsTidspunkt, string kommentarer)
        {
            DateTime dtHaendelsestidspunkt = checkAndInitHaendelsestidspunkt(haendelsestidspunkt);
            DateTime dtProevetagningstidspunkt = checkAndInitProevetagningstidspunkt(proevetagningsTidspunkt);
            in_indsaetStamdata(ClientIdentifier, null, cpr, null, null, null, null, true);

            string[] kolonner = new string[]{
                        "opdateret",
                        "lokalid",
                        "haendelsestidspunkt",
                        "ydernr",
                        "initialer",
                        "egenlaegeydernr",
                        "egenlaegeinitialer",
                        "cpr",
                        "kode",
                        "kodeansvarlig",
                        "kodebetydning",
                        "producentKode",
                        "producent",
                        "_operator",
                        "vaerdi",
                        "enhed",
                        "refFra",
                        "refTil",
                        "refTekst",
                        "abnorm",
                        "proevetagningsTidspunkt",
                        "kommentarer"
                       };

            Object[] data = new object[]{
                           DateTime.Now,
                           lokalid,
                           dtHaendelsestidspunkt,
                           ydernr,
                           initialer,
                           egenlaegeydernr,
                           egenlaegeinitialer,
                           cpr,
                           kode,
                           kodeansvarlig,
                           kodebetydning,
                           producentKode,
                           producent,
                           _operator,
                           vaerdi,
                           enhed,
                           refFra,
                           refTil,
                           refText,
                           abnorm,
                           dtProevetagningstidspunkt,
                           kommentarer
                       };

            XmlDocument doc = ComUtil.makeinsert("LaboratorieVaerdi", kolonner, data, false);
            ComUtil.setOnBehalfOf(doc, ClientIdentifier);


            String xml = doc.OuterXml;

            return rlsipostCommand<Int32>(xml);

        }

        /// <summary>
        /// Synchronous wrapper: starts the request under a new id and waits up to timeout
        /// milliseconds for its result.
        /// </summary>
        public String hentData(string interfaceToken, string ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String forespoergselsKode, int timeout)
        {
            String asynkId = hentDataAsynk(interfaceToken, ClientIdentifier, null, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, forespoergselsKode);

            String returnvalue = hentAsynkResultat(interfaceToken, ClientIdentifier, asynkId, timeout);

            return returnvalue;
        }

        /// <summary>
        /// Pending SQI results by asynkId, locked on itself. annullerAsynkData removes entries, and
        /// hentAsynkResultat calls it after a completed wait.
        /// </summary>
        private Dictionary<String, IAsyncRes<String>> SQIRequests = new Dictionary<string, IAsyncRes<string>>();

        /// <summary>
        /// Starts a request on inJobs under asynkId, or a new Guid when none is given, and returns
        /// the id. Reusing an id replaces the earlier entry.
        /// </summary>
        public String hentDataAsynk(string interfaceToken, string ClientIdentifier, String asynkId, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String forespoergselsKode)
        {
            if (String.IsNullOrEmpty(asynkId))
            {
                Guid gid = Guid.NewGuid();
                asynkId = gid.ToString();
            }

            lock (SQIRequests)
            {
                SQIRequests[asynkId] = inJobs.AsyncNestedExec<String>(() => in_hentDataAsynk(ClientIdentifier, asynkId, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, forespoergselsKode));
            }
            return asynkId;
        }

        /// <summary>
        /// Answers client-side SQI requests locally; other requests get error 30 with
        /// Error_Unknown_Request. Errors come back as successful results holding an error response,
        /// e.g. a failed project request gives code 100 with the exception message, so the caller
        /// always gets a text.
        /// </summary>
        public IAsyncRes<String> in_hentDataAsynk(String ClientIdentifier, String asynkId, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String forespoergselsKode)
        {

            var reply = new dk.dalvilix.Job.AsyncRes<String>();
            // The DB_Id comes from the last server token.
            if (Sentinel.Interfaces.SQI.SQIHelper.IsClientRequest(ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, forespoergselsKode))
            {
                String dbid = serverToken.ParamValue<String>("DB_Id", "UKENDT_DB_Id");
                var sqiToken = Sentinel.Interfaces.SQI.SQIToken.Parse(forespoergselsKode);
                if (sqiToken.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Hent_Projekter)
                {
                    // Requests projects, including ydernr-related ones, through reqresp and builds
                    // the list from registered, not registered and defined projects.
                    XmlDocument doc = CreateGetProjectsRequest(ydernr, initialer, true);
                    (reqresp.MakeRequest(doc,this))
                    .OnSuccess((o,resp) =>
                    {                       
                        var RegisteredProjectList=resp.DocumentElement.SelectNodes("GetSentinelProjects/RegisteredProjects/Project/SentinelProject").Cast<XmlElement>().ToList();
                        var NotRegisteredProjectList = resp.DocumentElement.SelectNodes("GetSentinelProjects/NotRegisteredProjects/Project/SentinelProject").Cast<XmlElement>().ToList();

                        var DefinedProjectList = resp.DocumentElement.SelectNodes("GetSentinelProjects/DefinedProjects/Project/SentinelProject").Cast<XmlElement>().ToList();
                        reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateProjektListe(asynkId, NotRegisteredProjectList, RegisteredProjectList, DefinedProjectList, ydernr, initialer) );                        
                    }).OnError((o,e) =>
                    {
                        reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 100, e.Message) );
                    });                    
                }
                else if (sqiToken.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Hent_Rapport_Menu)
                {
                    // The menu and list requests use the same report list, built from dbid,
                    // ydernr, initialer and cpr.
                    var rapportlist = Sentinel.Interfaces.SQI.SQIHelper.GetDalviLixRapportListe(dbid, ydernr, initialer, cpr);
                    reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateRapportMenuResponse(asynkId, rapportlist));
                }
                else if (sqiToken.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Hent_Rapport_Liste)
                {
                    var rapportlist = Sentinel.Interfaces.SQI.SQIHelper.GetDalviLixRapportListe(dbid, ydernr, initialer, cpr);
                    reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateRapportInfosResponse(asynkId, rapportlist, dbid, ydernr, initialer, cpr));

                }
                else if (sqiToken.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Hent_Rapport_Info)
                {
                    // rapportnavn may name several reports separated by ; or , so A;B,C gives A, B
                    // and C.
                    string rapportnavn = sqiToken.ParamValue<String>("rapportnavn", "");
                    string[] rapporter = rapportnavn.Split(new char[] { ';', ',' });
                    reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateRapportInfoResponse(asynkId, null, dbid, ydernr, initialer, cpr, rapporter));
                }
                else
                {
                    reply.SetSuccess( Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 30, Sentinel.Interfaces.SQI.SQIHelper.Error_Unknown_Request));
                }

            }
            else
                reply.SetSuccess(Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 30, Sentinel.Interfaces.SQI.SQIHelper.Error_Unknown_Request));

            return reply;
        }



        /// <summary>
        /// A null or unknown id gives error 20. If the result is ready within timeout milliseconds
        /// it is returned, or error 100 with the exception message, and the entry is removed in
        /// both cases. On timeout, error 4 is returned and the entry stays, so the caller can ask
        /// again.
        /// </summary>
        public String hentAsynkResultat(string interfaceToken, string ClientIdentifier, String asynkId, int timeout)
        {
           if (asynkId == null) return Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 20, "Ukendt asynkId");

           IAsyncRes<String> reply = null;
           lock (SQIRequests)
           {
                if (SQIRequests.ContainsKey(asynkId))
                    reply = SQIRequests[asynkId];
           }
           if (reply == null)
               return Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 20, "Ukendt asynkId");
            

            if (reply.AsyncWaitHandle.WaitOne(timeout))
            {
                try
                {
                    return reply.Result;
                }
                catch (Exception e){
                    return Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 100, e.Message);
                }                 
                finally {
                    // Runs after the return value is computed, including in the error case.
                    annullerAsynkData(interfaceToken, ClientIdentifier, asynkId);
                }
            }
            else return Sentinel.Interfaces.SQI.SQIHelper.CreateErrorResponse(asynkId, 4, "Timeout");
        }

        /// <summary>
        /// Removes the entry if present; always returns 0.
        /// </summary>
        public int annullerAsynkData(string interfaceToken, string ClientIdentifier, String asynkId)
        {
            lock (SQIRequests)
            {
                if (SQIRequests.ContainsKey(asynkId))
                    SQIRequests.Remove(asynkId);

                return 0;
            }
        }

        /// <summary>
        /// Runs a client command on the GUI thread, returning 0 when done and 10 when the code is
        /// not a handled client command. VisRapport opens a report with the server's DB_Id. If the
        /// interface token's SystemName equals the default name passed to ParamValue, case ignored,
        /// a fixed marker replaces the DB_Id. Tilmeld and Frameld need a non-empty project name and
        /// take ydernr and initialer from the token when present, otherwise from the arguments.
        /// </summary>
        public int gui_udfoerKommando(String interfaceToken, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kommandoKode)
        {
            if (!Sentinel.Interfaces.SQI.SQIHelper.IsClientKommando(ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode)) return 10;
            var tkn = Sentinel.Interfaces.SQI.SQIToken.Parse(kommandoKode);
            if (tkn.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Kommando_VisRapport)
            {
                string dbid = serverToken.ParamValue<String>("DB_Id", "UKENDT_DB_ID");
                if (Sentinel.Interfaces.SQI.SQIToken.Parse(interfaceToken).ParamValue<string>("SystemName", "Medicare").Equals("Medicare", StringComparison.InvariantCultureIgnoreCase))
                    dbid = "KALD_FRA_TESTJOURNAL";

                var rapportNavn = tkn.ParamValue<String>(Sentinel.Interfaces.SQI.SQIHelper.Kommando_VisRapport_Param_RapportNavn, "");
                dk.dalvilix.Status.StatusPopup.ShowInformation("Åbner rapport");
                DivUtil.OpenDalviLixRapport(dbid, ydernr, initialer, cpr, rapportNavn);                
                return 0;
            }
            else if (tkn.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Kommando_TilmeldProjekt)
            {
                var projName = tkn.ParamValue<String>(Sentinel.Interfaces.SQI.SQIHelper.Kommando_FrameldProjekt_Param_ProjektNavn, "");
                if (!String.IsNullOrEmpty(projName))
                { TilmeldProjekt(projName, tkn.ParamValue<String>("ydernr", ydernr), tkn.ParamValue<String>("initialer", initialer)); return 0; }
            }
            else if (tkn.TokenName == Sentinel.Interfaces.SQI.SQIHelper.Kommando_FrameldProjekt)
            {
                var projName = tkn.ParamValue<String>(Sentinel.Interfaces.SQI.SQIHelper.Kommando_FrameldProjekt_Param_ProjektNavn, "");
                if (!String.IsNullOrEmpty(projName))
                { FrameldProjekt(projName, tkn.ParamValue<String>("ydernr", ydernr), tkn.ParamValue<String>("initialer", initialer)); return 0; }
            }

            return 10;
        }

        public IAsyncRes<Int32> in_udfoerKommando(String interfaceToken, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kommandoKode)
        {
            // Wraps gui_udfoerKommando as a GUI-thread job for the local path of udfoerKommando.
            return GuiJobs.AsyncExec<Int32>(() => gui_udfoerKommando(interfaceToken, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode), false);
        }

        /// <summary>
        /// Routes a command. A server command, or a client command sent with a ClientIdentifier, is
        /// posted to the server, the latter on behalf of that client, and returns 0 without
        /// waiting. A client command without an identifier runs locally through inJobs and the GUI
        /// thread. Anything else returns 10.
        /// </summary>
        public int udfoerKommando(String interfaceToken, String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kommandoKode)
        {
            Boolean ServerKommando = Sentinel.Interfaces.SQI.SQIHelper.IsServerKommando(ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode);
            Boolean ClientKommando = Sentinel.Interfaces.SQI.SQIHelper.IsClientKommando(ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode);
            if (ServerKommando || (ClientKommando && !String.IsNullOrEmpty(ClientIdentifier)))
            {
                var doc = ComUtil.makeSimpleCommand("udfoerkommando", new String[] { "interfacetoken", "ydernr", "initialer", "egenlaegeydernr", "egenlaegeinitialer", "cpr", "kommandokode" }, new Object[] { interfaceToken, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode });
                if (!ServerKommando) ComUtil.setOnBehalfOf(doc, ClientIdentifier);
                String xml = doc.OuterXml;
                rlsipostCommand<Int32>(xml);
                return 0;

            }
            else if (ClientKommando)
            {
                // The job returns the GUI job's result object; its code is not passed back to the
                // caller.
                inJobs.AsyncExec<IAsyncRes<Int32>>(() => in_udfoerKommando(interfaceToken, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, kommandoKode));
                return 0;

            }
            else return 10;

        }

        /// <summary>
        /// Administration setters: each posts one command, and the internal wrappers below queue
        /// them on inJobs.
        /// </summary>
        protected IAsyncRes<Int32> in_SaetBenytSentinel(String ydernr, String initialer, Boolean benytsentinel)
        {
            var doc = ComUtil.makeSimpleCommand("aendreydernrbenyttersentinel",new String[] { "ydernr", "initialer", "benytsentinel" },new Object[]{ ydernr, initialer, benytsentinel});
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        protected IAsyncRes<Int32> in_SetGemReduceretInfoILokalDatabase(String ydernr, String initialer, Boolean benytreduceretdata)
        {
            var doc = ComUtil.makeSimpleCommand("aendreydernrbenytterreduceretdata", new String[] { "ydernr", "initialer", "benytreduceretdata" }, new Object[] { ydernr, initialer, benytreduceretdata });
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        protected IAsyncRes<Int32> in_SaetPraksisOpsaetningUdfoert(String ydernr, String initialer, Boolean udfoert)
        {
            var doc = ComUtil.makeSimpleCommand("praksisopsaetningudfoert", new String[] { "ydernr", "initialer", "udfoert" }, new Object[] { ydernr, initialer, udfoert });
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        protected IAsyncRes<Int32> in_SletLokalDatabase(String ydernr, String initialer)
        {
            var doc = ComUtil.makeSimpleCommand("sletlokaldatabaseforydernummer", new String[] { "ydernr", "initialer" }, new Object[] { ydernr, initialer });
            return rlsipostCommand<Int32>(doc.OuterXml);
        }


        /// <summary>
        /// The internal wrappers return the nested result, so the administration window can see the
        /// server's answer, unlike the public entry points.
        /// </summary>
        internal IAsyncRes<Int32> SaetBenytSentinel(String ydernr, String initialer, Boolean benytsentinel)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_SaetBenytSentinel(ydernr, initialer, benytsentinel));            
        }

        internal IAsyncRes<Int32> SetGemReduceretInfoILokalDatabase(String ydernr, String initialer, Boolean gemreduceretinfo)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_SetGemReduceretInfoILokalDatabase(ydernr, initialer, gemreduceretinfo));            
        }

        internal IAsyncRes<Int32> SaetPraksisOpsaetningUdfoert(String ydernr, String initialer, Boolean udfoert)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_SaetPraksisOpsaetningUdfoert(ydernr, initialer, udfoert));
        }

        internal IAsyncRes<Int32> DeleteLocalDatabase(String ydernr, String initialer)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_SletLokalDatabase(ydernr, initialer));
        }


        /// <summary>
        /// Result of HentIsEnabledSentinel, read from the response fields ydernr and
        /// benyttersentinel.
        /// </summary>
        public class YdernrBenytterSentinel
        {
            public String Ydernr { get;  set; }
            public bool BenytterSentinel { get; set; }
        }

        /// <summary>
        /// reqresp request; missing fields default to an empty ydernr and false.
        /// </summary>
        internal IAsyncRes<YdernrBenytterSentinel> HentIsEnabledSentinel(string ydernr, object context)
        {           
            var doc=ComUtil.makeSimpleCommand("hentydernrbenyttersentinel", new String[] { "ydernr" }, new Object[] { ydernr });
            var res = new dk.dalvilix.Job.AsyncRes<YdernrBenytterSentinel>();
            reqresp.MakeRequest(doc, context)
                .OnSuccess((s, r) =>
                {
                    var ydernr2 = ComUtil.Value(r.DocumentElement, "ydernr", "");
                    var benyttersentinel = ComUtil.Value(r.DocumentElement, "benyttersentinel", false);
                    res.SetSuccess(new YdernrBenytterSentinel { Ydernr=ydernr2, BenytterSentinel=benyttersentinel});
                }).OnError((s, e) => {
                    res.SetFailure(e);
                });                       

            return res;
        }

        /// <summary>
        /// Reads the option set from the response root; errors pass through unchanged.
        /// </summary>
        internal IAsyncRes<SentinelLib.Messages.YdernrOptioner> HentYdernrOptioner(string ydernr, object context)
        {
            var doc = ComUtil.makeSimpleCommand("hentydernroptioner", new String[] { "ydernr" }, new Object[] { ydernr });
            var res = new dk.dalvilix.Job.AsyncRes<SentinelLib.Messages.YdernrOptioner>();
            
            reqresp.MakeRequest(doc, context)
                .OnSuccess((s, r) =>
                {                    
                    SentinelLib.Messages.YdernrOptioner ydernrOptioner= new SentinelLib.Messages.YdernrOptioner();
                    ydernrOptioner.Read(r.DocumentElement);                    
                    res.SetSuccess(ydernrOptioner);
                }).OnError((s, e) => {                    
                    res.SetFailure(e);
                });                       

            return res;

            
        }

        /// <summary>
        /// Sends the rule ids joined with ;, e.g. {3, 7} as 3;7, in the set's enumeration order.
        /// tilmeld true enrolls and false withdraws.
        /// </summary>
        protected IAsyncRes<Int32> in_AendreRegelTilmelding(String ydernr, String initialer,Boolean tilmeld, HashSet<Int32> regel_ids)
        {
            var regels=String.Join(";",regel_ids.Select((regel_id)=>regel_id.ToString()).ToArray());
            var doc = ComUtil.makeSimpleCommand("aendreregeltilmelding", new String[] { "ydernr", "initialer", "regel_ids", "tilmeld" }, new Object[] { ydernr, initialer, regels,tilmeld});
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        internal IAsyncRes<Int32> TilmeldRegler(String ydernr, String initialer, HashSet<Int32> regel_ids)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_AendreRegelTilmelding(ydernr, initialer,true,regel_ids));            
        }

        internal IAsyncRes<Int32> FrameldRegler(String ydernr, String initialer, HashSet<Int32> regel_ids)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_AendreRegelTilmelding(ydernr, initialer, false, regel_ids));            
        }
        /// <summary>
        /// Posts the consent flag for ydernr and initialer.
        /// </summary>
        protected IAsyncRes<Int32> in_GemPraksisSamtykke(String ydernr, String initialer, Boolean samtykke)
        {
            var doc = ComUtil.makeSimpleCommand("gempraksissamtykke", new String[] { "ydernr", "initialer", "samtykke" }, new Object[] { ydernr, initialer, samtykke });
            return rlsipostCommand<Int32>(doc.OuterXml);
        }

        internal IAsyncRes<Int32> GemPraksisSamtykke(String ydernr, String initialer, Boolean samtykke)
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_GemPraksisSamtykke(ydernr, initialer, samtykke));
        }

        /// <summary>
        /// Asks the server, through a fixed command with no parameters, to synchronize with the
        /// central server.
        /// </summary>
        internal IAsyncRes<Int32> StartSynk()
        {
            return inJobs.AsyncNestedExec<Int32>(() => in_StartSynk());                        
        }

        internal IAsyncRes<Int32> in_StartSynk()
        {
            return rlsipostCommand<Int32>("<SyncronizeWithCentralServer/>");
        }
    }
}

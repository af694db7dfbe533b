/*
 * Talks to the local SCCM client through WMI. It decides once, at construction, whether a
 * 2012-or-later client is present, and every later install, listing or status request is refused
 * without that client. Install, listing and status results are reported through events rather than
 * return values. Each WMI call runs asynchronously through a ManagementOperationObserver whose
 * callbacks, like the timer handlers, arrive on other threads and feed the Alert methods. A
 * successful install chains into the status check, which runs on a BackgroundWorker and re-queues
 * itself while actions are pending or, if asked, until the application is installed.
 * InitialiseComService must run before status checks, because it attaches the worker's handler,
 * and some error paths detach it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Text;
using System.Timers;

using BrataNo.Core.CommonTypes.Com;
using BrataNo.Core.Common.CommonTypes.Generic;
using BrataNo.Core.Configuration;
using Services.ComService;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Logger;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services.ComService
{
    public class SccmComService : BaseService, ISccmComService
    {
        /// <summary>
        /// Serves twice: as the number of completed status rounds after which pending actions are
        /// ignored, and as the WMI status-query timeout in seconds.
        /// </summary>
        private const int PROGRESSACTIONCOUNTER = 10;
        /// <summary>
        /// Compared against the first character of the client version string only.
        /// </summary>
        private const char m_2012MajorVersionNumber = '5';

        public event EventHandler<SccmAvailableAppsEventArgs> AvailableApplicationsQueried;
        public event EventHandler<SccmAppInstallStatusEventArgs> ApplicationInstalledChecked;
        public event EventHandler SccmLaunchError;
        public event EventHandler SccmGatheringDataError;
        public event EventHandler<GenericEventArgs<string>> SccmFoundApplication;

        /// <summary>
        /// The ignore-SCCM registry value must equal this string, after lowercasing, to turn SCCM
        /// support off.
        /// </summary>
        private static string EnabledOption = "1";
        
        private bool m_sccm_install_timeout = false;
        private bool m_timer_timeout = false;

        /// <summary>
        /// Ids collected by the available-applications query; it is cleared at the start of each
        /// query and read when the result is reported.
        /// </summary>
        private List<string> m_availableApplications = new List<string>();
        /// <summary>
        /// Inactivity timer for the available-applications query; m_sccm_install_timer plays the
        /// same role for the install call.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer();
        private System.Timers.Timer m_sccm_install_timer = new System.Timers.Timer();
        /// <summary>
        /// Guards m_availableApplications between WMI callback threads and the thread that reports
        /// the list.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Status state for the application being checked: written by WMI callbacks, read when a
        /// check round completes, and reset by each install or check request.
        /// </summary>
        private string m_currentApplicationStatus;
        private string[] m_currentApplicationInProgressActions;
        private int progressActionCounter = 0;
        private JsonSccmLaunchParameters m_currentLaunchParameters;
        private bool m_checkUntilInstalled = false;
        private BackgroundWorker m_worker;
        private ILogger Logger { get; set; }

        private ConfigurationBuilder ConfigurationBuilder { get; set; }
        /// <summary>
        /// Set only by the constructor; gates every install, query and status request.
        /// </summary>
        private bool m_using2012AndLaterClient = false;

        #region Init


        /// <summary>
        /// Detection runs here, so the registry read and WMI query happen once per instance.
        /// </summary>
        public SccmComService(ConfigurationBuilder configuration, ILogger logger)
        {
            ConfigurationBuilder = configuration;
            Logger = logger;
            m_worker = new BackgroundWorker();
            m_using2012AndLaterClient = SccmClientActive();
        }

        public void InitialiseService()
        {
            
        }

        public void DisposeService()
        {
            
        }

        /// <summary>
        /// Must be called before CheckApplicationInstalled, otherwise the worker runs with no
        /// handler and no status event is raised.
        /// </summary>
        public void InitialiseComService()
        {
            m_worker.DoWork += new DoWorkEventHandler(SccmWorkerDoWork);
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates to the same method on the same
        /// instance compare equal.
        /// </summary>
        public void UninitialiseComService()
        {
            m_worker.DoWork -= new DoWorkEventHandler(SccmWorkerDoWork);
        }

        /// <summary>
        /// Returns true only when the registry does not disable SCCM and the first sms_client
        /// object with a non-empty ClientVersion starts with '5' or higher.
        /// </summary>
        public bool SccmClientActive()
        {
            const string SCCMVERSIONPATH = "root\\ccm";

            bool isSCCMInstalledApps = true;
            // An empty or missing value leaves SCCM enabled.
            string ignoreSccmRegistryValue = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.IgnoreSCCM);
            if (!string.IsNullOrEmpty(ignoreSccmRegistryValue))
            {
                ignoreSccmRegistryValue = ignoreSccmRegistryValue.ToLower();
                if (ignoreSccmRegistryValue.Equals(SccmComService.EnabledOption))
                {
                    isSCCMInstalledApps = false;
                }
            }

            if (!isSCCMInstalledApps)
            {
                Logger.LogInformation(this, "SCCM apps validation disabled in registry");
                return false; 
            }

            
            

            // A ManagementException, for example when the root\ccm namespace is absent, is logged
            // and treated as no client.
            try
            {
                Logger.LogInformation(this, "Checking if SCCM client is present and active");
                AlertSccmFoundApplication("Checking if SCCM client is present and active");
                ManagementScope scope = new ManagementScope(SCCMVERSIONPATH);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope,
                        new WqlObjectQuery("SELECT * FROM sms_client"));

                // Returns on the first object with a version; objects without one are skipped, and
                // if none has one the method falls through to the final false.
                foreach (ManagementObject wmiObject in searcher.Get())
                {
                    if (wmiObject != null)
                    {
                        // A missing ClientVersion gives null, which the check below skips.
                        var version = wmiObject["ClientVersion"]?.ToString();

                        if (!string.IsNullOrEmpty(version))
                        {
                            // Traces: "5.00.8790.1000" gives '5' >= '5', so true; "4.00.6487.2000"
                            // gives '4', so false.
                            if (version[0] >= m_2012MajorVersionNumber)
                            {
                                Logger.LogInformation(this, "Found SCCM client (2012 and later) version : " + version);
                                AlertSccmFoundApplication("Querying SCCM...");
                                return true;
                            }
                            else
                            {
                                Logger.LogInformation(this, "Found SCCM client (2007) version : " + version);
                                AlertSccmFoundApplication("querying SCCM...");
                                return false;
                            }
                        }
                    }
                }
            }
            catch (ManagementException e)
            {
                Logger.LogException(this, "Exception - no running SCCM clients found.", e);
                return false;
            }

            Logger.LogInformation(this, "No running SCCM clients found");
            return false;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Starts the install asynchronously and returns at once; the result arrives in
        /// InstallSccmApplicationCompleted or, after six seconds without completion, in
        /// OnSccmTimerEvent.
        /// </summary>
        public void SccmInstallApplication(JsonSccmLaunchParameters launchParameters)
        {
            try
            {
                if (!m_using2012AndLaterClient)
                {
                    Logger.LogWarning(this, "No SCCM client 2012 or later found. Stopping Sccm install application request.");   
                    AlertSccmLaunchError();
                    return;
                }


                // Resets the shared status so a stale result from an earlier application cannot
                // leak into this one.
                m_currentLaunchParameters = launchParameters;
                m_currentApplicationStatus = SccmAppInstallStatus.NotInstalled;
                m_currentApplicationInProgressActions = new string[0];

                ManagementScope managementScope = new ManagementScope(@"root\ccm\clientsdk");
                // CCM_Application's Install is invoked on the class rather than on an instance;
                // the application is picked by the Id and Revision parameters.
                ManagementClass applicationClass = new ManagementClass(managementScope.Path.Path, "CCM_Application", null);

                ManagementBaseObject inParams = applicationClass.GetMethodParameters("Install");
                inParams["Id"] = launchParameters.ApplicationId;
                inParams["Revision"] = launchParameters.RevisionId;
                inParams["IsMachineTarget"] = true;
                inParams["EnforcePreference"] = 0;
                inParams["Priority"] = "High";
                inParams["IsRebootIfNeeded"] = launchParameters.RebootIfNeeded;

                ManagementOperationObserver observer = new ManagementOperationObserver();
                // Detaching first guarantees the handler is attached exactly once to this
                // observer.
                observer.Completed -= InstallSccmApplicationCompleted;
                observer.Completed += InstallSccmApplicationCompleted;

                // The install timer is armed before InvokeMethod, so a completion that arrives
                // at once disables it. If Install fails synchronously, the catch disarms it and
                // reports the error.
                m_sccm_install_timeout = false;
                // Same detach-then-attach step, because OnSccmTimerEvent detaches itself and a
                // later install must reattach it once.
                m_sccm_install_timer.Elapsed -= OnSccmTimerEvent;
                m_sccm_install_timer.Elapsed += new ElapsedEventHandler(OnSccmTimerEvent);
                // Interval is in milliseconds, so the install call gets 6 seconds to complete.
                m_sccm_install_timer.Interval = 6000;
                m_sccm_install_timer.Enabled = true;

                applicationClass.InvokeMethod(observer, "Install", inParams, null);
            }
            catch(ManagementException e)
            {
                m_sccm_install_timer.Enabled = false;
                Logger.LogException(this, "Exception thrown while installing SCCM application.", e);
                AlertSccmLaunchError();
            }
        }

        

        /// <summary>
        /// Handles the end of the Install call; once the timeout flag is set it does nothing, so a
        /// late completion cannot raise a second result.
        /// </summary>
        private void InstallSccmApplicationCompleted(object sender, CompletedEventArgs e)
        {
            if (m_sccm_install_timeout)
            {
                Logger.LogInformation(this, "SCCM install method returned. Timeout detected. Exiting.");
                return;
            }
            // Stopping the timer here keeps OnSccmTimerEvent from reporting a launch error after a
            // completion has already arrived.
            m_sccm_install_timer.Enabled = false;
            if (e.Status == ManagementStatus.NoError)
            {
                Logger.LogInformation(this, "SCCM install method returned with no error.");

                // According to SCCM documentation: 
                // Use EvaluationState here instead of Error status as it may not contain error status
                
                ManagementScope managementScope = new ManagementScope(@"root\ccm\clientsdk");
                // The Id is escaped so quotes or backslashes in it cannot break the WQL string.
                SelectQuery applicationClassQuery = new SelectQuery("CCM_Application", "Id = '" + EscapeWqlValue(m_currentLaunchParameters.ApplicationId) + "'");
                ManagementObjectSearcher applicationClassSearcher = new ManagementObjectSearcher(managementScope, applicationClassQuery);

                using ManagementObjectCollection queryCollection = applicationClassSearcher.Get();
                foreach (ManagementBaseObject baseObject in queryCollection)
                {
                    // A missing or non-numeric EvaluationState makes the parse throw; the
                    // exception is logged and state stays 0, which counts as not failed.
                    int state = 0;
                    try
                    {
                        state = int.Parse(baseObject["EvaluationState"].ToString());
                    }
                    catch(Exception ex)
                    {
                        Logger.LogException(this, "Failed to parse EvaluationState.", ex);
                    }


                    if (state == 4)
                    {   //From MS documentation - 4 == Failed
                        Logger.LogError(this, "Failed to install SCCM application - EvaluationState is: " + state); 
                    }
                    else
                    {
                        Logger.LogInformation(this, "SCCM's application EvaluationState does not suggest failed installation so start polling for state change. Evaluation state is: " + state);
                    }
                }
                // Runs one status check, not polling until installed, so the result is the state
                // seen once pending actions have cleared.
                CheckApplicationInstalled(m_currentLaunchParameters, false);
            }
            else
            {
                // Collects every property of the error object into a readable string for the log.
                var statusObj = new StringBuilder();
                var obj = e.StatusObject;
                if (obj != null)
                {
                    foreach (PropertyData d in obj.Properties)
                    {
                        statusObj.AppendLine("\tproperty: " + d.Name + " value: " + d.Value);
                    }
                }
                Logger.LogError(this, "SCCM install method returned error status: " + e.Status + " error data: " + statusObj.ToString());
                // Detaches the worker handler, so InitialiseComService has to be called again
                // before later status checks do any work.
                UninitialiseComService();
                AlertSccmLaunchError();
            }
        }
        #endregion

        #region QueryAvailableApplications

        /// <summary>
        /// Results are always reported through AvailableApplicationsQueried: an empty list when no
        /// supported client exists or the query throws, otherwise the Ids gathered until completion
        /// or timeout.
        /// </summary>
        public void QueryAvailableApplications()
        {
            if (!m_using2012AndLaterClient)
            {
                Logger.LogWarning(this, "No SCCM client 2012 or later found. Stopping Sccm query applications request.");
                m_availableApplications.Clear();
                AlertAvailableApplicationsQueried(m_availableApplications);
                return;
            }
            try
            {
                Logger.LogInformation(this, "Started querying for available applications");

                // The list is cleared before the query starts, so each report holds only this
                // query's results.
                m_availableApplications.Clear();
                ManagementScope managementScope = new ManagementScope(@"root\ccm\clientsdk");
                ManagementObjectSearcher applicationClassSearcher =
                    new ManagementObjectSearcher(managementScope, new SelectQuery("CCM_Application"));
                ManagementOperationObserver observer = new ManagementOperationObserver();
                observer.ObjectReady += ApplicationFound;
                observer.Completed += ApplicationQueryFinished;
                // The flag is cleared before the timer starts, so handlers from this query are not
                // mistaken for a timed-out one.
                m_timer_timeout = false;
                m_timer.Elapsed -= OnTimerEvent;
                m_timer.Elapsed += new ElapsedEventHandler(OnTimerEvent);
                // A 3-second window that ApplicationFound restarts on each object, so it bounds
                // the gap between results, not the total query time.
                m_timer.Interval = 3000;
                m_timer.Enabled = true;
                // Non-blocking overload: objects arrive in ApplicationFound and the end in
                // ApplicationQueryFinished.
                applicationClassSearcher.Get(observer);
                Logger.LogInformation(this, "Query for available application initialised");
            }
            catch (ManagementException e)
            {
                Logger.LogException(this, e);
                m_availableApplications.Clear();
                AlertAvailableApplicationsQueried(m_availableApplications);
            }
        }

       
                

        /// <summary>
        /// Reports whatever Ids were collected so far; the flag it sets makes later ObjectReady and
        /// Completed callbacks for the same query do nothing.
        /// </summary>
        private void OnTimerEvent(object source, ElapsedEventArgs e)
        {
            Logger.LogWarning(this, "Timeout occurred while querying available applications");
            m_timer.Enabled = false;
            // Self-detach; QueryAvailableApplications reattaches it for the next query.
            m_timer.Elapsed -= OnTimerEvent;
            m_timer_timeout = true;
            AlertAvailableApplicationsQueried(m_availableApplications);
        }

        /// <summary>
        /// Ends an install attempt that took longer than 6 seconds, reports a launch error and
        /// detaches the worker handler.
        /// </summary>
        private void OnSccmTimerEvent(object source, ElapsedEventArgs e)
        {
            Logger.LogWarning(this, "Timeout occurred while installing SCCM application");
            m_sccm_install_timer.Enabled = false;
            m_sccm_install_timer.Elapsed -= OnSccmTimerEvent;
            // Set before the error is raised, so a completion arriving later is ignored by
            // InstallSccmApplicationCompleted.
            m_sccm_install_timeout = true;
            UninitialiseComService();
            AlertSccmLaunchError();
        }

        /// <summary>
        /// Called once per CCM_Application object returned by the listing query.
        /// </summary>
        private void ApplicationFound(object sender, ObjectReadyEventArgs obj)
        {
           

            if (m_timer_timeout)
            {
                Logger.LogInformation(this, "Previous timeout detected. Exiting 'SCCM Application found'");
                return;
            }

            try
            {
                // Disabling and re-enabling restarts the countdown; with objects every 2 seconds
                // the query stays alive, and a 3-second gap ends it through OnTimerEvent.
                m_timer.Enabled = false;
                m_timer.Interval = 3000;
                m_timer.Enabled = true;

               
                // The Id is what gets collected; FullName is used only for logging and the
                // progress notice.
                string applicationName = (string)obj.NewObject["FullName"];
                string applicationId = (string)obj.NewObject["Id"];
                Logger.LogInformation(this, "Found available application : " + applicationName);
                Logger.LogInformation(this, "with Id: " + applicationId);
                AlertSccmFoundApplication("SCCM: " + applicationName);
                lock (m_lock)
                {
                    // The lock guards the add; subscribers are handed a copy taken under it.
                    m_availableApplications.Add(applicationId);
                }
            }
            catch (ManagementException e)
            {
                
                Logger.LogException(this, e);
            }
        }

        /// <summary>
        /// Normal end of the listing query; it stops the timer so OnTimerEvent cannot report the
        /// list a second time.
        /// </summary>
        private void ApplicationQueryFinished(object sender, CompletedEventArgs obj)
        {
            if (m_timer_timeout)
            {
                Logger.LogInformation(this, "Previous timeout detected. Exiting 'finish querying available applications'");
                return;
            }
            m_timer.Enabled = false;
            Logger.LogInformation(this, "Finished querying available applications");
            AlertSccmFoundApplication("Finished querying available applications");
            AlertAvailableApplicationsQueried(m_availableApplications);
        }
        #endregion

        #region QueryApplicationInstalledState

        /// <summary>
        /// Starts a status check on the worker; the result arrives through
        /// ApplicationInstalledChecked or SccmLaunchError.
        /// </summary>
        public void CheckApplicationInstalled(JsonSccmLaunchParameters launchParameters, bool checkUntilInstalled)
        {
            if (!m_using2012AndLaterClient)
            {   
                Logger.LogError(this, "No SCCM client 2012 or later found. Stopping Sccm check application installed request.");
                AlertSccmLaunchError();
                return;
            }

            Logger.LogInformation(this, "Started checking for installed applications status");
            
            m_currentLaunchParameters = launchParameters;
            m_currentApplicationStatus = SccmAppInstallStatus.NotInstalled;
            m_currentApplicationInProgressActions = new string[0];
            // Each completed check round counts this down; when it reaches zero, in-progress
            // actions are ignored.
            progressActionCounter = PROGRESSACTIONCOUNTER;
            m_checkUntilInstalled = checkUntilInstalled;
            // Spins until any earlier run has ended, since RunWorkerAsync throws while the worker
            // is busy.
            while (m_worker.IsBusy)
            {
            }
            m_worker.RunWorkerAsync();
        }

        /// <summary>
        /// One status round: it starts an asynchronous query for the current Id, then keeps the
        /// worker busy for 30 seconds before cancelling the observer.
        /// </summary>
        private void SccmWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Logger.LogInformation(this, "SCCMWorkerDoWork started...");

            try
            {
                ManagementScope managementScope = new ManagementScope(@"root\ccm\clientsdk");
                SelectQuery applicationClassQuery = new SelectQuery("CCM_Application", "Id = '" + EscapeWqlValue(m_currentLaunchParameters.ApplicationId) + "'");
                ManagementObjectSearcher applicationClassSearcher = new ManagementObjectSearcher(managementScope, applicationClassQuery);
                ManagementOperationObserver observer = new ManagementOperationObserver();
                observer.ObjectReady += InstalledApplicationFound;
                observer.Completed += InstalledApplicationCheckFinished;


                // Ten-second WMI timeout, taken from the same constant as the round limit.
                applicationClassSearcher.Options.Timeout = new TimeSpan(0, 0, PROGRESSACTIONCOUNTER);
                applicationClassSearcher.Options.ReturnImmediately = true;
                applicationClassSearcher.Get(observer);
                Logger.LogInformation(this, "Checking for installed application status");
                // Because the completion handler waits for the worker to go idle before
                // re-queuing, each round lasts about 30 seconds.
                System.Threading.Thread.Sleep(30000); //Give time for application to load or fail                  
                observer.Cancel();
                
            }
            catch (ManagementException ex)
            {
                
                Logger.LogException(this, ex);
                AlertSccmLaunchError();
            }

        }

        /// <summary>
        /// Records the install state and pending actions for the current application; the query
        /// already filters by Id, and the exact comparison checks it again.
        /// </summary>
        private void InstalledApplicationFound(object sender, ObjectReadyEventArgs obj)
        {
            try
            {
                string applicationId = (string)obj.NewObject["Id"];
                if (applicationId.Equals(m_currentLaunchParameters.ApplicationId))
                {
                    Logger.LogInformation(this, "Found current application class");
                    string installState = (string)obj.NewObject["InstallState"];
                    // WMI gives null when there are no in-progress actions; that is stored as none.
                    string[] inProgressActions = (string[])obj.NewObject["InProgressActions"] ?? new string[0];
                    Logger.LogInformation(this, "Current application installation status is : " + installState);

                    // These fields are read by InstalledApplicationCheckFinished, which runs after
                    // this callback for the same round.
                    m_currentApplicationStatus = installState;
                    m_currentApplicationInProgressActions = inProgressActions;
                }
            }
            catch (ManagementException e)
            {
                
                Logger.LogException(this, e);
                AlertSccmLaunchError();
            }
        }

        /// <summary>
        /// Decides after each round whether to poll again or report, in this order: pending actions
        /// first, then install state.
        /// </summary>
        private void InstalledApplicationCheckFinished(object sender, CompletedEventArgs obj)
        {
            Logger.LogInformation(this, "Finished verifying application installation state");
            // Trace: set to 10 by CheckApplicationInstalled, the 10th completion brings it to 0,
            // and from then on pending actions are treated as none.
            if (--progressActionCounter <= 0)
            {
                m_currentApplicationInProgressActions = new string[0];
            }

            Logger.LogInformation(this, "SCCM actions pending: {" + string.Join(", ", m_currentApplicationInProgressActions) + "}");

            // Pending actions mean SCCM is still working, so another round is queued no matter
            // what install state was seen.
            if (m_currentApplicationInProgressActions.Length > 0)
            {
                // Waits for the 30-second sleep in SccmWorkerDoWork to finish before restarting
                // the worker.
                while (m_worker.IsBusy)
                {
                }
                if (!m_worker.IsBusy)
                {
                    System.Threading.Thread.Sleep(200);
                    m_worker.RunWorkerAsync();
                }
                else
                {
                    Logger.LogWarning(this, "SCCM actions are pending but SCCM Com worker report invalid state.");
                    AlertApplicationsInstalledChecked(m_currentApplicationStatus);
                }
            }
            else
            {
                Logger.LogInformation(this, "Current application status " + m_currentApplicationStatus);
                // If no matching object was found, the status is still the NotInstalled set at the
                // start of the check.
                if (!m_currentApplicationStatus.Equals(SccmAppInstallStatus.Installed))
                {
                    // Polling until installed keeps re-queuing rounds with no upper limit, because
                    // the counter only limits the pending-action check.
                    if (m_checkUntilInstalled)
                    {
                        while (m_worker.IsBusy)
                        {
                        }
                        if (!m_worker.IsBusy)
                        {
                            System.Threading.Thread.Sleep(100);
                            m_worker.RunWorkerAsync();
                        }
                        else
                        {
                            Logger.LogWarning(this, "SCCM Com worker invalid state");
                            AlertApplicationsInstalledChecked(m_currentApplicationStatus);
                        }
                    }
                    else
                    {
                        Logger.LogWarning(this, "SCCM Client application not installed");
                        // Reports InitialNotInstalled rather than the stored status when a single
                        // check finds the application not installed.
                        AlertApplicationsInstalledChecked(SccmAppInstallStatus.InitialNotInstalled);
                    }
                }
                else
                {
                    Logger.LogInformation(this, "Notifying installed application state");
                    AlertApplicationsInstalledChecked(m_currentApplicationStatus);
                }
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted WQL literal; null or empty comes back unchanged, and
        /// the filter then reads Id = ''.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslashes are doubled before quotes are escaped, so a'b becomes a\'b and the added
            // backslash is not doubled again.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        #endregion

        #region Notify Methods
        /// <summary>
        /// Raises the event only when a handler is attached, and passes a copy so later clears or
        /// adds do not change what subscribers hold.
        /// </summary>
        private void AlertAvailableApplicationsQueried(List<string> availableApplications)
        {
            EventHandler<SccmAvailableAppsEventArgs> availableApplicationsQueriedEvent =
                AvailableApplicationsQueried;

            if (availableApplicationsQueriedEvent != null)
            {
                // Subscribers get a copy, taken under the lock that guards the adds.
                SccmAvailableAppsEventArgs e;
                lock (m_lock)
                {
                    e = new SccmAvailableAppsEventArgs(new List<string>(availableApplications));
                }
                AvailableApplicationsQueried(this, e);
            }
        }

        /// <summary>
        /// Pairs the status with the current launch parameters, so subscribers know which
        /// application it refers to.
        /// </summary>
        private void AlertApplicationsInstalledChecked(string applicationStatus)
        {
            EventHandler<SccmAppInstallStatusEventArgs> applicationsInstalledCheckedEvent =
                ApplicationInstalledChecked;

            if (applicationsInstalledCheckedEvent != null)
            {
                SccmAppInstallStatusEventArgs e = new SccmAppInstallStatusEventArgs(m_currentLaunchParameters, applicationStatus);

                ApplicationInstalledChecked(this, e);
            }
        }

        /// <summary>
        /// Raised for every failure in install, status checks and missing-client cases, with empty
        /// event arguments.
        /// </summary>
        private void AlertSccmLaunchError()
        {
            EventHandler sccmLaunchErrorEvent =
                SccmLaunchError;

            if (sccmLaunchErrorEvent != null)
            {
                EventArgs e = new EventArgs();
                SccmLaunchError(this, e);
            }
        }

        private void AlertSccmGatheringDataError()
        {
            EventHandler sccmGatheringDataEvent =
                SccmGatheringDataError;

            if (sccmGatheringDataEvent != null)
            {
                EventArgs e = new EventArgs();
                SccmGatheringDataError(this, e);
            }
        }

        /// <summary>
        /// Carries progress text such as found application names to any attached handler.
        /// </summary>
        private void AlertSccmFoundApplication(string foundApplication)
        {
            EventHandler<GenericEventArgs<string>> sccmFoundApplicationEvent =
                SccmFoundApplication;

            if (sccmFoundApplicationEvent != null)
            {
                GenericEventArgs<string> e = new GenericEventArgs<string>(foundApplication);
                SccmFoundApplication(this, e);
            }
        }
        #endregion
    }
}

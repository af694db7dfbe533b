/*
 * Hosts the WPF application and routes mediator events to one shared window, switching it between
 * a launcher page and a validation page. At startup it subscribes to the window and the mediator,
 * then either shows a splash screen or goes straight to the launcher, depending on how the app was
 * started and on registry flags. Later events swap the loaded page through ShowPage and hide or
 * show the window. Closing the window disposes the session and the validation page and shuts the
 * application down. Other events can start an updater process or restart Windows.
 */
using System;
using System.ComponentModel;
using System.IO;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Context;
using BrataNo.Core.Session;
using BrataNo.UserInterface.Controllers.Common;
using BrataNo.UserInterface.Mediators;
using BrataNo.UserInterface.Screens;
using BrataNo.UserInterface.Views.Common;
using BrataNo.UserInterface.Views.Resources;
using Utilities.Process;

namespace BrataNo.UserInterface.Containers {

    public class ApplicationContainer : System.Windows.Application {

#region Fields

        /// <summary>
        /// File name of the updater executable, which StartUpdater joins to the install folder read
        /// from the registry.
        /// </summary>
        private static string S2_UPDATER_EXEC_NAME { get { return "JallaTiaUpdater.exe"; } }

        /// <summary>
        /// A registry flag counts as on only when its value is exactly "1"; "0", "true", empty or
        /// missing all count as off.
        /// </summary>
        private static string EnabledOption { get{ return "1";} }

        /// <summary>
        /// Page whose handlers are currently attached; null until the first ShowPage call.
        /// </summary>
        private BasePageContainer m_currentPageContainer;

#endregion Fields

#region Constructor

        /// <summary>
        /// Both page containers are built here, so their views, controllers and bindings exist
        /// before any event arrives; nothing is subscribed until OnStartup calls AttachHandlers.
        /// </summary>
        public ApplicationContainer(ApplicationContext context, Mediator mediator) {
            Context = context;
            Mediator = mediator;
            Session = context.Session;

            ApplicationWindow = new ApplicationWindow();

            ValidationContainer = new ValidationContainer(context, mediator);
            LauncherPageContainer = new LauncherPageContainer(context, mediator);
        }

#endregion Constructor

#region Methods

      /// <summary>
      /// Each subscription here has a matching removal in DetachHandlers. ApplicationWindow.Closing
      /// and Mediator.CloseApplicationRequested bind to different OnCloseApplicationRequested
      /// overloads, chosen by each event's argument type.
      /// </summary>
      public void AttachHandlers() {
        ApplicationWindow.Closing += OnCloseApplicationRequested;
        Mediator.SplashScreenClosed += OnSplashScreenClosed;
        Mediator.LauncherInstalled += OnLauncherInstalled;
        Mediator.ValidationRequestReceived += OnValidationRequestReceived;
        Mediator.ValidationRequestProcessed += OnValidationRequestProcessed;
        Mediator.LaunchRequestReceived += OnLaunchRequestReceived;
        Mediator.LaunchRequestProcessed += OnLaunchRequestProcessed;
        Mediator.CloseApplicationRequested += OnCloseApplicationRequested;
        Mediator.RestartWindows += OnRestartWindowsRequested;
        Mediator.UpdateApplicationRequested += OnUpdateApplicationRequested;
        Mediator.UpdateApplicationInitialised += OnUpdateApplicationInitialised;
        Mediator.ErrorWhileWindowHidden += OnErrorWhileWindowHidden;
      }

      public void DetachHandlers() {
        ApplicationWindow.Closing -= OnCloseApplicationRequested;
        Mediator.SplashScreenClosed -= OnSplashScreenClosed;
        Mediator.LauncherInstalled -= OnLauncherInstalled;
        Mediator.ValidationRequestReceived -= OnValidationRequestReceived;
        Mediator.ValidationRequestProcessed -= OnValidationRequestProcessed;
        Mediator.LaunchRequestReceived -= OnLaunchRequestReceived;
        Mediator.LaunchRequestProcessed -= OnLaunchRequestProcessed;
        Mediator.CloseApplicationRequested -= OnCloseApplicationRequested;
        Mediator.RestartWindows -= OnRestartWindowsRequested;
        Mediator.UpdateApplicationRequested -= OnUpdateApplicationRequested;
        Mediator.UpdateApplicationInitialised -= OnUpdateApplicationInitialised;
        Mediator.ErrorWhileWindowHidden -= OnErrorWhileWindowHidden;
      }

      protected override void OnStartup(System.Windows.StartupEventArgs e) {
        base.OnStartup(e);
        AttachHandlers();

        // The splash screen shows when the app was started manually or when
        // ShowInitializationSplash is "1". For example, an automatic start with the value "0" goes
        // straight to StartLauncher.
        string showInitializationSplash = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.ShowInitializationSplash);
        
        if (Session.AppStartedManually || 
                    (!string.IsNullOrEmpty(showInitializationSplash) && showInitializationSplash.Equals(EnabledOption)))
        {
            DisplaySplashScreen();
        }
        else
        {
            StartLauncher();
        }
      }

      /// <summary>
      /// Teardown runs in this order: dispose the session, drop every subscription, dispose the
      /// validation page, then end the WPF application.
      /// </summary>
      private void OnCloseApplicationRequested(object sender, CancelEventArgs e) {
        Session.Dispose();
        DetachHandlers();
        ValidationContainer.Dispose();
        System.Windows.Application.Current.Shutdown();
      }

      private void OnSplashScreenClosed(object sender, EventArgs e) {
        StartLauncher();
      }

      /// <summary>
      /// Once the launcher is ready, the validation page is loaded and the window hidden before any
      /// command-line request is forwarded.
      /// </summary>
      private void OnLauncherInstalled(object sender, EventArgs e)
      {
          ShowPage(ValidationContainer);
          ApplicationWindow.Hide();
          ProcessManualRequest();
      }

      private void OnValidationRequestReceived(object sender, EventArgs e) {
        ShowPage(ValidationContainer);
      }

      private void OnValidationRequestProcessed(object sender, EventArgs e) {
        ShowPage(ValidationContainer);
        ApplicationWindow.Hide();
      }

      private void OnLaunchRequestReceived(object sender, EventArgs e) {
        ShowPage(ValidationContainer);
      }

      private void OnLaunchRequestProcessed(object sender, EventArgs e) {
        ShowPage(ValidationContainer);
        ApplicationWindow.Hide();
      }
    
      /// <summary>
      /// shutdown.exe with -r -t 0 restarts Windows with no delay, so the log line is written
      /// before the call.
      /// </summary>
      public void OnRestartWindowsRequested(object sender, EventArgs e) { 
        ApplicationWindow.Hide();
        Session.Logger.LogInformation(this, "REBOOTING NOW!");
        System.Diagnostics.Process.Start("shutdown.exe", "-r -t 0");
      }
    
      /// <summary>
      /// Unlike the CancelEventArgs overload, this one disposes nothing and does not shut down; it
      /// only switches to the validation page and hides the window.
      /// </summary>
      public void OnCloseApplicationRequested(object sender, EventArgs e) {
        ShowPage(ValidationContainer);
        ApplicationWindow.Hide();
      }

      private void OnUpdateApplicationRequested(object sender, EventArgs e) {
          ShowPage(ValidationContainer);
      }

      private void OnUpdateApplicationInitialised(object sender, EventArgs e) {
          ApplicationWindow.Hide();
          StartUpdater();
      }

      private void OnErrorWhileWindowHidden(object sender, EventArgs e) {
          ApplicationWindow.Show();
      }

      /// <summary>
      /// Unloading first detaches the old page's handlers. Calling this with the page already shown
      /// therefore detaches and reattaches once rather than subscribing twice. Setting Topmost to
      /// true and then false lifts the window above others without pinning it there.
      /// </summary>
      private void ShowPage(BasePageContainer targetPage) {
        if (m_currentPageContainer != null) { m_currentPageContainer.Unload(); }
        m_currentPageContainer = targetPage;
        targetPage.Page.Focus();
        m_currentPageContainer.Load(ApplicationWindow);
        ApplicationWindow.Topmost = true;
        ApplicationWindow.Show();
        ApplicationWindow.Activate();
        ApplicationWindow.Topmost = false;
      }

      private void StartUpdater(){
          // Without an install folder, the updater is not started and only a log line records it.
          // With folder C:\App, the path becomes C:\App\JallaTiaUpdater.exe.
          string installFolder = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.InstallDir);

          if (string.IsNullOrEmpty(installFolder)) {
              Session.Logger.LogInformation(this, "Unable to retrieve LANNEVAN installation folder");
              return;
          }

          string updaterPath = Path.Combine(installFolder, S2_UPDATER_EXEC_NAME);

          ProcessManager.StartProcess(updaterPath); 
      }

      /// <summary>
      /// The controller becomes the view's DataContext before the window opens, and
      /// CloseSplashScreen is called right after showing it. In this path, the launcher starts from
      /// OnSplashScreenClosed.
      /// </summary>
      private void DisplaySplashScreen() {
        var splashScreenController = new SplashScreenController(Context, Mediator);
        var splashScreen = new SplashScreen();
        var splashScreenView = splashScreen.GetSplashScreenView(ViewNames.SplashScreenViewName) as SplashScreenView;
        splashScreenView.DataContext = splashScreenController;
        splashScreen.Topmost = true;
        splashScreen.Show();
        splashScreen.Activate();
        splashScreen.Topmost = false;
        splashScreenController.CloseSplashScreen();
      }

      private void StartLauncher(){
          // When DisableUpdateChecks is "1", the launcher page is never shown and the mediator's
          // launcher-installed alert is raised directly. Otherwise, the launcher page loads and an
          // update check is requested.
          string disableUpdateChecks = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.DisableUpdateChecks);
          if (!string.IsNullOrEmpty(disableUpdateChecks) && disableUpdateChecks.Equals(EnabledOption)) {
              Mediator.AlertLauncherInstalled();
          }
          else {
              Session.Logger.LogInformation(this, "Starting Cloudpaging launcher page");
              ShowPage(LauncherPageContainer);
              Mediator.AlertCheckForUpdates();
          }
      }
    
      /// <summary>
      /// Only a manual start forwards anything, and then only the first program argument, which is
      /// skipped when null or empty.
      /// </summary>
      private void ProcessManualRequest() {
        Session.Logger.LogInformation(this, "Checking if there are manual requests pending");
        if (Session.AppStartedManually) {
            var args = Session.ProgramArguments;
            Session.Logger.LogInformation(this, "Sending manual request to request service : "+args[0]);
          if(!string.IsNullOrEmpty(args[0])) {
            Context.Services.DataRequestService.ProcessManualRequest(args[0]);
          }
        }
      }

#endregion Methods

#region Properties

    public ApplicationContext Context { get; private set; }

    public Mediator Mediator { get; private set; }

    public Session Session { get; private set; }

    public ApplicationWindow ApplicationWindow { get; private set; }

    public ValidationContainer ValidationContainer { get; private set; }

    public LauncherPageContainer LauncherPageContainer { get; private set; }
    
#endregion Properties
  
  }
}

using System;

namespace BrataNo.UserInterface.Mediators
{
    /// <summary>
    /// This class acts as the information hub of the user interface part of the hub.
    /// </summary>
    public class Mediator
    {

        /// <summary>
        /// Occurs when the SplashScreen is closed.
        /// </summary>
        public event EventHandler SplashScreenClosed;

        /// <summary>
        /// Occurs when the StarCraft II game-launcher has finished installing.
        /// </summary>
        public event EventHandler LauncherInstalled;

        /// <summary>
        /// Occurs when the user interface requests that an install of the launcher is attempted.
        /// </summary>
        public event EventHandler TryInstallLauncher;

        /// <summary>
        /// Occurs when the user interface requests an update check.
        /// </summary>
        public event EventHandler CheckForUpdates;

        /// <summary>
        /// Occurs when the user interface receives a request to validate a launch.
        /// </summary>
        public event EventHandler ValidationRequestReceived;

        /// <summary>
        /// Occurs when a launch validation request has been processed.
        /// </summary>
        public event EventHandler ValidationRequestProcessed;

        /// <summary>
        /// Occurs when the user interface receives a request to launch a game.
        /// </summary>
        public event EventHandler LaunchRequestReceived;

        /// <summary>
        /// Occurs when a game launch request has been processed.
        /// </summary>
        public event EventHandler LaunchRequestProcessed;

        /// <summary>
        /// Occurs when a request to close the application has been received.
        /// </summary>
        public event EventHandler CloseApplicationRequested;

        /// <summary>
        /// Occurs when a request to update the application has been received.
        /// </summary>
        public event EventHandler UpdateApplicationRequested;

        /// <summary>
        /// Occurs after the update check window has been created.
        /// </summary>
        public event EventHandler UpdateApplicationInitialised;

        /// <summary>
        /// Occurs when an error is raised while the window is hidden.
        /// </summary>
        public event EventHandler ErrorWhileWindowHidden;

        /// <summary>
        /// Occurs when the user interface should recreate/reconfigure its window(s).
        /// </summary>
        public event EventHandler RestartWindows;

        /// <summary>
        /// Alerts all observers that the SplashScreen has closed.
        /// </summary>
        public void AlertSplashScreenClosed()
        {
            // The null-conditional call reads the field once, so raising with no subscribers does
            // nothing rather than throwing; this gives the same protection as the local copy used
            // in the later methods.
            this.SplashScreenClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that the Sc2 game-launcher has been installed.
        /// </summary>
        public void AlertLauncherInstalled()
        {
            this.LauncherInstalled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a request to try install the Sc2 launcher has been received.
        /// </summary>
        public void AlertTryInstallLauncher()
        {
            this.TryInstallLauncher?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a request has been received to check for updates.
        /// </summary>
        public void AlertCheckForUpdates()
        {
            this.CheckForUpdates?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a request to validate a launch has been received.
        /// </summary>
        public void AlertValidationRequestReceived()
        {
            // Every event is sent with this mediator as sender and EventArgs.Empty, so handlers
            // shared across several events cannot tell them apart from the arguments and need a
            // separate handler for each event.
            this.ValidationRequestReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a launch request has finished being validated.
        /// </summary>
        public void AlertValidationRequestProcessed()
        {
            this.ValidationRequestProcessed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a request to launch the
        /// Sc2 game-client has been received.
        /// </summary>
        public void AlertLaunchRequestReceived()
        {
            // If nothing has subscribed yet, the signal is lost rather than queued, so subscribers
            // must be attached before the launch request arrives.
            this.LaunchRequestReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that the launch request has been processed.
        /// </summary>
        public void AlertLaunchRequestProcessed()
        {
            this.LaunchRequestProcessed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that a request to close the application has been received.
        /// </summary>
        public void AlertCloseApplication()
        {
            // Copying the delegate to a local before the null check means handlers removed on
            // another thread between the check and the call cannot cause a NullReferenceException;
            // the invocation list is fixed once copied.
            EventHandler closeApplicationRequested = CloseApplicationRequested;
            closeApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers of a request to update the application.
        /// </summary>
        public void AlertUpdateApplication()
        {
            // Handlers run synchronously on the caller's thread in subscription order, so this
            // method returns only after every update handler has finished, and an exception from
            // one handler stops the rest and reaches the caller.
            EventHandler updateApplicationRequested = UpdateApplicationRequested;
            updateApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that the update check window has been created.
        /// </summary>
        public void AlertUpdateApplicationInitialised()
        {
            // Raise this only after the update check window exists, since subscribers are told it
            // has been created and may act on it straight away.
            EventHandler update = UpdateApplicationInitialised;
            update?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alerts all observers that the user interface should recreate/reconfigure its window(s).
        /// </summary>
        public void AlertRestartWindows()
        {
            // A handler that recreates windows may subscribe or unsubscribe while this runs; the
            // copied delegate keeps those changes out of the current raise, and they apply from
            // the next call onward.
            EventHandler restart = RestartWindows;
            restart?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ErrorWhileWindowHidden with no payload, so subscribers learn only that an error
        /// occurred while the window was hidden and must get any details elsewhere.
        /// </summary>
        public void AlertErrorWhileWindowHidden()
        {
            EventHandler errorWhileWindowHidden = ErrorWhileWindowHidden;
            errorWhileWindowHidden?.Invoke(this, EventArgs.Empty);
        }
    }
}

/*
 * Drives a splash screen through two WPF dependency properties that views can bind to:
 * SplashEnabled starts true, and the status text comes from the session's language strings.
 * CloseSplashScreen arms a DispatcherTimer; when it fires, the timer is torn down and
 * SplashEnabled is cleared through InvokeInGuiThread. Telling the mediator that the splash closed
 * is a separate call, not part of the timer path.
 */
using BrataNo.Core.Context;
using BrataNo.UserInterface.Mediators;
using BrataNo.Core.Session;
using System.Windows;
using System.Windows.Threading;
using System;

namespace BrataNo.UserInterface.Controllers.Common
{
    public class SplashScreenController : BaseController
    {
        /// <summary>
        /// Registered without metadata, so the property would default to false; the constructor
        /// sets it to true.
        /// </summary>
        public static readonly DependencyProperty SplashEnabledProperty =
            DependencyProperty.Register("SplashEnabled", typeof(bool),
            typeof(SplashScreenController));

        public static readonly DependencyProperty SplashScreenStatusTextProperty =
            DependencyProperty.Register("SplashScreenStatusText", typeof(string),
            typeof(SplashScreenController));


        private DispatcherTimer m_timer;



        public SplashScreenController(ApplicationContext context, Mediator mediator)
            : base(context, mediator)
        {
            // The splash is shown from construction until the close timer fires.
            SplashEnabled = true;
            SplashScreenStatusText = Session.Language.SplashScreenStatus;
        }

        public void CloseSplashScreen()
        {
            // The timer ticks on the dispatcher of the calling thread, so the splash stays up five
            // seconds after the last call; a timer still pending from an earlier call is stopped.
            m_timer?.Stop();
            m_timer = new DispatcherTimer();
            m_timer.Tick += OnCloseTimer;
            m_timer.Interval = new TimeSpan(0, 0, 5);
            m_timer.Start();
  
        }

        private void CloseDialogImpl()
        {
            SplashEnabled = false;
        }

        protected override void RefreshHook()
        {
        }

        protected override void AttachHandlersHook()
        {
        }

        protected override void DetachHandlersHook()
        {
        }

        private void OnCloseTimer(object sender, EventArgs e)
        {
            // Stopping, unsubscribing and nulling the timer lets it fire only once, and lets a
            // later CloseSplashScreen start again from a null field.
            m_timer.Stop();
            m_timer.Tick -= OnCloseTimer;
            m_timer = null;

            InvokeInGuiThread(CloseDialogImpl);
        }
        public void AlertSplashScreenClosed()
        {
            Mediator.AlertSplashScreenClosed();
        }

        public bool SplashEnabled
        {
            get { return (bool)GetValue(SplashEnabledProperty); }
            set { SetValue(SplashEnabledProperty, value); }
        }
        public string SplashScreenStatusText
        {
            get { return (string)GetValue(SplashScreenStatusTextProperty); }
            set { SetValue(SplashScreenStatusTextProperty, value); }
        }



    }
}

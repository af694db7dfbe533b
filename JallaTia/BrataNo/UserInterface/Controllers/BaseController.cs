/*
 * Base class for UI controllers. The constructor pulls the session, service registry and logger
 * out of the application context and keeps the mediator, so subclasses reach them through
 * protected properties. Each public IController lifecycle method forwards to an empty virtual hook
 * that subclasses override. The InvokeInGuiThread family moves a callback onto the dispatcher of
 * the thread that created the controller. It runs the callback inline when already on that thread
 * and queues it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BrataNo.Core.Context;
using BrataNo.Core.Services;
using BrataNo.Core.Session;
using BrataNo.UserInterface.Mediators;
using BrataNo.Core.Logger;

namespace BrataNo.UserInterface.Controllers
{
    /// <summary>
    /// Deriving from DependencyObject ties the controller to the Dispatcher of the thread that
    /// constructs it, so controllers must be created on the GUI thread for the marshalling helpers
    /// to target that thread.
    /// </summary>
    public abstract class BaseController : DependencyObject, IController
    {
        #region Properties

        protected ApplicationContext Context { get; private set; }

        protected Session Session { get; private set; }

        protected Mediator Mediator { get; private set; }

        protected ServiceRegistry Services { get; private set; }

        protected ILogger Logger { get; private set; }

        #endregion Properties

        #region Constructor

        public BaseController(ApplicationContext context, Mediator mediator)
        {
            Context  = context;
            // The context must be non-null and must already hold a session, because Session and
            // Services are read from the context here and Logger is read from the session below; a
            // missing one throws NullReferenceException.
            Session  = Context.Session;
            Services = Context.Services;
            Mediator = mediator;	    
            Logger   = Session.Logger;
        }

        #endregion Constructor

        #region Interface Methods

        /// <summary>
        /// Each lifecycle call does nothing beyond its hook, so a subclass that overrides no hook
        /// gets a no-op.
        /// </summary>
        public void Refresh()
        {
            RefreshHook();
        }

        public void AttachHandlers()
        {
            AttachHandlersHook();
        }

        public void DetachHandlers()
        {
            DetachHandlersHook();
        }

        public void Dispose()
        {
            DisposeHook();
        }
        #endregion Interface Methods

        #region Protected functions

        protected void InvokeInGuiThread(Action f)
        {
            // Normal is BeginInvoke's own default priority, named since Mono's WindowsBase implements
            // only the overload that takes it.
            // Off the dispatcher thread the call is queued with BeginInvoke and returns at once,
            // so the callback runs later and its effects are not visible to the caller yet; on the
            // dispatcher thread it runs inline.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, f);
            }
            else
            {
                f();
            }
        }

        protected void InvokeInGuiThread<T>(Action<T> f, T arg)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => f(arg)));
            }
            else
            {
                f(arg);
            }
        }

        /// <summary>
        /// Send is the dispatcher's highest priority, so a call from another thread jumps ahead of
        /// work queued at Normal; it still goes through BeginInvoke, so the caller does not wait
        /// for it.
        /// </summary>
        protected void InvokeInImmediateGuiThread<T>(Action<T> f, T arg)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() => f(arg)));
            }
            else
            {
                f(arg);
            }
        }

        protected void InvokeInGuiThread<T1, T2>(Action<T1, T2> f, T1 arg1, T2 arg2)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => f(arg1, arg2)));
            }
            else
            {
                f(arg1, arg2);
            }
        }

        protected void InvokeInGuiThread<T1, T2, T3>(Action<T1, T2, T3> f, T1 arg1, T2 arg2, T3 arg3)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => f(arg1, arg2, arg3)));
            }
            else
            {
                f(arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// The return value is dropped on both paths: when queued, BeginInvoke returns at once, and
        /// when inline, f() is evaluated only for its effects.
        /// </summary>
        protected void InvokeInGuiThread<Tret>(Func<Tret> f)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, f);
            }
            else
            {
                f();
            }
        }

        /// <summary>
        /// Wrapping the call in an Action carries the argument along and discards the result; arg
        /// is captured when this method is called.
        /// </summary>
        protected void InvokeInGuiThread<T, Tret>(Func<T, Tret> f, T arg)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => f(arg)));
            }
            else
            {
                f(arg);
            }
        }

        protected void InvokeInGuiThread<T1, T2, Tret>(Func<T1, T2, Tret> f, T1 arg1, T2 arg2)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => f(arg1, arg2)));
            }
            else
            {
                f(arg1, arg2);
            }
        }

        #endregion Protected functions

        #region Protected Virtual Functions

        /// <summary>
        /// The hooks are empty, so an override that skips the base call loses nothing.
        /// </summary>
        protected virtual void RefreshHook()
        {
        }

        protected virtual void AttachHandlersHook()
        {
        }

        protected virtual void DetachHandlersHook()
        {
        }

        protected virtual void DisposeHook()
        {
        }

        #endregion Protected Virtual Functions
    }
}

/*
 * Base class for a page shown in the application window. The constructor builds views, controllers
 * and bindings once, while Load and Unload attach and detach handlers each time the page is
 * swapped in or out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrataNo.Core.Context;
using BrataNo.UserInterface.Mediators;

namespace BrataNo.UserInterface.Containers {

  public abstract class BasePageContainer : IDisposable {

#region Methods

    protected abstract void InitializeViews();

    protected abstract void InitializeControllers();

    protected abstract void InitializeBindings();

    protected abstract void Refresh();

    protected abstract void AttachHandlers();

    protected abstract void DetachHandlers();

#endregion Methods

#region Constructors

    /// <summary>
    /// The abstract Initialize steps run from this base constructor, so overrides execute before
    /// the derived constructor's body and may use only what is already set here.
    /// </summary>
    public BasePageContainer(Page page, ApplicationContext context, Mediator mediator) {
      Page = page;
      Context = context;
      Mediator = mediator;

      InitializeViews();
      InitializeControllers();
      InitializeBindings();
    }

#endregion Constructors

#region Methods

    /// <summary>
    /// The page refreshes and subscribes before it becomes the window's content.
    /// </summary>
    public void Load(Window window) {
      Refresh();
      AttachHandlers();
      window.Content = Page;
    }

    public void Unload() {
      DetachHandlers();
    }

    public virtual void Dispose() { }

#endregion Methods

#region Properties

    public Page Page { get; private set; }

    public ApplicationContext Context { get; private set; }

    public Mediator Mediator { get; private set; }

#endregion Properties

  }
}

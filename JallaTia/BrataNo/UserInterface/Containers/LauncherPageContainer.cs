/*
 * Wraps a new LauncherPage, finds its LauncherView by name and makes a LauncherViewController that
 * view's data context. Refresh, handler attachment and disposal on this container pass straight to
 * that controller.
 */
using BrataNo.Core.Context;
using BrataNo.UserInterface.Controllers.Launcher;
using BrataNo.UserInterface.Mediators;
using BrataNo.UserInterface.Screens.Launcher;
using BrataNo.UserInterface.Views.Launcher;
using BrataNo.UserInterface.Views.Resources;

namespace BrataNo.UserInterface.Containers {

  public class LauncherPageContainer : BasePageContainer {

#region Fields

    private LauncherView m_launcherView;

    private LauncherViewController m_launcherController;

#endregion Fields

#region Constructors

    public LauncherPageContainer(ApplicationContext context, Mediator mediator) : 
      base(new LauncherPage(), context, mediator) { }
#endregion Constructors

#region Methods

    protected override void InitializeViews() {
      // FindName combined with `as` leaves the field null if the page lacks an element of that
      // name and type, and InitializeBindings then dereferences it.
      m_launcherView = Page.FindName(ViewNames.LauncherViewName) as LauncherView;
    }

    protected override void InitializeControllers() {
      m_launcherController = new LauncherViewController(Context, Mediator);
    }

    protected override void InitializeBindings() {
      m_launcherView.DataContext = m_launcherController;
    }

    protected override void Refresh() {
      m_launcherController.Refresh();
    }

    protected override void AttachHandlers() {
      m_launcherController.AttachHandlers();
    }

    protected override void DetachHandlers() {
      m_launcherController.DetachHandlers();
    }

    /// <summary>
    /// Disposes only the controller; the page and view are left as they are.
    /// </summary>
    public override void Dispose() {
      m_launcherController.Dispose();
    }

#endregion Methods

  }
}

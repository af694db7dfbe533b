/*
 * Wraps a new ValidationPage, finds its ValidationView by name and binds a
 * ValidationViewController to it. Refresh, handler attachment and disposal pass straight to that
 * controller. The application container shows this page for most mediator events, so Refresh and
 * AttachHandlers run on each of those loads.
 */
using System.Windows.Controls;
using BrataNo.Core.Context;
using BrataNo.UserInterface.Controllers.Validation;
using BrataNo.UserInterface.Mediators;
using BrataNo.UserInterface.Screens.Validation;
using BrataNo.UserInterface.Views.Resources;
using BrataNo.UserInterface.Views.Validation;

namespace BrataNo.UserInterface.Containers
{
  public class ValidationContainer : BasePageContainer
  {

    #region Fields

    private ValidationView m_validationView;

    private ValidationViewController m_validationController;

    #endregion Fields

    #region Constructors

    public ValidationContainer(ApplicationContext context, Mediator mediator) :
      base(new ValidationPage(), context, mediator) { }

    #endregion Constructors

    #region Methods

    protected override void InitializeViews()
    {
        // Yields null when no element with this name has type ValidationView, and
        // InitializeBindings does not check for that.
        m_validationView = Page.FindName(ViewNames.ValidationViewName) as ValidationView;

    }

    protected override void InitializeControllers()
    {
        m_validationController = new ValidationViewController(Context, Mediator);
    }

    protected override void InitializeBindings()
    {
      m_validationView.DataContext = m_validationController;
    }

    protected override void Refresh()
    {
      m_validationController.Refresh();
    }

    protected override void AttachHandlers()
    {
        m_validationController.AttachHandlers();
    }

    protected override void DetachHandlers()
    {
        m_validationController.DetachHandlers();
    }

      /// <summary>
      /// Called by the application container's window-closing handler after that handler drops its
      /// own subscriptions.
      /// </summary>
      public override void Dispose() {
          m_validationController.Dispose();
    }

    #endregion Methods
  }
}

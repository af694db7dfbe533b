/*
 * Declares the lifecycle a controller exposes: refreshing its state, attaching and detaching event
 * handlers, and disposal.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace BrataNo.UserInterface.Controllers
{
    public interface IController
    {
        void Refresh();
        void AttachHandlers();
        void DetachHandlers();
        void Dispose();
    }
}

/*
 * Wraps an Action as a WPF ICommand whose availability is a stored flag rather than a check on the
 * command parameter; bound controls learn of changes through CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace BrataNo.UserInterface.Controllers.Common
{
    public class CommandHandler : ICommand
    {
        private Action m_action;
        
        private bool m_canExecute;
        
        public CommandHandler(Action action, bool canExecute)
        {
            m_action = action;
            m_canExecute = canExecute;
        }
        
        public CommandHandler(Action action) : this(action, true)
        {
        }
        
        public bool CanExecute(object parameter)
        {
            return m_canExecute;
        }
        
        public void SetCanExecute(bool canExecute)
        {
            // The event fires only on a real change, so setting the same value twice raises
            // nothing; handlers run on the caller's thread.
            if (m_canExecute != canExecute)
            {
                m_canExecute = canExecute;                
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }
 
        public event EventHandler CanExecuteChanged;
        
        /// <summary>
        /// Execute ignores both the parameter and the flag.
        /// </summary>
        public void Execute(object parameter)
        {
            m_action();
        }
    }
}

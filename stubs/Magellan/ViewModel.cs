// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer: the view model base and the command its view models bind. No WPF here
// (ICommand lives in System.dll).
using System;
using System.Windows.Input;

namespace Magellan.Framework
{
    public class ViewModel
    {
        /// <summary>
        /// Set when the page showing this model is shown, so its commands can navigate on.
        /// </summary>
        public INavigator Navigator { get; set; }
    }

    /// <summary>
    /// A command that always runs its action.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        // It can always run, so it never announces a change.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}

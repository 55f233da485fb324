// Replaces the maker's Common library (Common.Tools.ViewRegistry): finds the open window whose
// DataContext is the given view model among the application's windows; nothing is registered.
using System;
using System.Windows;

namespace Common.Tools
{
    public class ViewRegistry
    {
        private static readonly ViewRegistry _instance = new ViewRegistry();

        public static ViewRegistry Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The window showing viewModel, or null. Callable from any thread: the look-up runs on the
        /// application's thread.
        /// </summary>
        public Window GetView(object viewModel)
        {
            Application application = Application.Current;
            if (application == null)
            {
                return null;
            }
            if (!application.Dispatcher.CheckAccess())
            {
                return (Window)application.Dispatcher.Invoke(new Func<object, Window>(GetView), viewModel);
            }
            foreach (Window window in application.Windows)
            {
                if (window.DataContext == viewModel)
                {
                    return window;
                }
            }
            return null;
        }
    }
}

// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System.Windows.Threading;

namespace Livet
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// The UI thread's dispatcher, set by the application at start.
        /// </summary>
        public static Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Runs the action on the dispatcher: at once when called on its thread (or when there is
        /// none), otherwise queued without waiting.
        /// </summary>
        internal static void BeginInvoke(Dispatcher dispatcher, System.Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}

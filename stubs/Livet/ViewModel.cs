// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System;
using System.Collections.Generic;
using Livet.Messaging;

namespace Livet
{
    /// <summary>
    /// Base class of the view models: a messenger for the view, and the disposables that are
    /// disposed together with the view model.
    /// </summary>
    public class ViewModel : NotificationObject, IDisposable
    {
        public InteractionMessenger Messenger { get; } = new InteractionMessenger();

        public List<IDisposable> CompositeDisposable { get; } = new List<IDisposable>();

        public void Dispose()
        {
            foreach (IDisposable item in CompositeDisposable)
            {
                item.Dispose();
            }
            CompositeDisposable.Clear();
        }
    }
}

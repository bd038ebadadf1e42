// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System;
using System.ComponentModel;

namespace Livet.EventListeners.WeakEvents
{
    /// <summary>
    /// Hands each PropertyChanged of the source to the handler through WPF's weak event manager,
    /// so the source does not keep the listener alive; Dispose detaches it.
    /// </summary>
    public sealed class PropertyChangedWeakEventListener : IDisposable
    {
        private readonly INotifyPropertyChanged _source;
        private readonly PropertyChangedEventHandler _handler;

        public PropertyChangedWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            _source = source;
            _handler = handler;
            PropertyChangedEventManager.AddHandler(source, OnPropertyChanged, string.Empty);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _handler(sender, e);
        }

        public void Dispose()
        {
            PropertyChangedEventManager.RemoveHandler(_source, OnPropertyChanged, string.Empty);
        }
    }
}

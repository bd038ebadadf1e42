// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Livet
{
    /// <summary>
    /// Base class of the models and view models: raises PropertyChanged for a property.
    /// </summary>
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Livet
{
    /// <summary>
    /// Read-only list of view models kept in step with a source collection; every change is
    /// applied on the dispatcher's thread, so an ItemsControl can bind to it.
    /// </summary>
    public class ReadOnlyDispatcherCollection<T> : ReadOnlyObservableCollection<T>, IDisposable
    {
        private readonly Action _detach;

        /// <summary>
        /// Only ViewModelHelper can build one here, since this constructor is internal and takes a
        /// plain ObservableCollection; Livet's public constructor takes a DispatcherCollection.
        /// </summary>
        internal ReadOnlyDispatcherCollection(ObservableCollection<T> items, Action detach)
            : base(items)
        {
            _detach = detach;
        }

        public void Dispose()
        {
            _detach();
            foreach (T item in Items)
            {
                (item as IDisposable)?.Dispose();
            }
        }
    }

    public static class ViewModelHelper
    {
        /// <summary>
        /// Makes one view model per source item with converter, and follows the source's adds,
        /// removes, replaces, moves and resets on dispatcher.
        /// </summary>
        public static ReadOnlyDispatcherCollection<TViewModel> CreateReadOnlyDispatcherCollection<TModel, TViewModel>(
            ObservableCollection<TModel> source, Func<TModel, TViewModel> converter, Dispatcher dispatcher)
        {
            var items = new ObservableCollection<TViewModel>();
            foreach (TModel model in source)
            {
                items.Add(converter(model));
            }
            NotifyCollectionChangedEventHandler handler = (sender, e) =>
            {
                Action apply = () => Follow(source, items, converter, e);
                if (dispatcher == null || dispatcher.CheckAccess())
                {
                    apply();
                }
                else
                {
                    dispatcher.Invoke(apply);
                }
            };
            source.CollectionChanged += handler;
            return new ReadOnlyDispatcherCollection<TViewModel>(items, () => source.CollectionChanged -= handler);
        }

        private static void Follow<TModel, TViewModel>(ObservableCollection<TModel> source, ObservableCollection<TViewModel> items,
            Func<TModel, TViewModel> converter, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        items.Insert(e.NewStartingIndex + i, converter((TModel)e.NewItems[i]));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RemoveAt(items, e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RemoveAt(items, e.NewStartingIndex);
                    items.Insert(e.NewStartingIndex, converter((TModel)e.NewItems[0]));
                    break;
                case NotifyCollectionChangedAction.Move:
                    items.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    while (items.Count > 0)
                    {
                        RemoveAt(items, 0);
                    }
                    foreach (TModel model in source)
                    {
                        items.Add(converter(model));
                    }
                    break;
            }
        }

        private static void RemoveAt<TViewModel>(ObservableCollection<TViewModel> items, int index)
        {
            TViewModel removed = items[index];
            items.RemoveAt(index);
            (removed as IDisposable)?.Dispose();
        }
    }
}

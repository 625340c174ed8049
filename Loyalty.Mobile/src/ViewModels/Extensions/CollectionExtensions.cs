using Loyalty.Mobile.Infrastructure;
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Makes target hold the items: removes what is not among them, except permanent items,
        /// and inserts each new one before the first element it does not follow by ordering.
        /// </summary>
        public static void ChangeWithPermanent<T>(this ObservableCollection<T> target, IEnumerable<T> items,
            Func<T, T, bool> identity, Func<T, T, bool> ordering, Action<T> adding = null, Action<T> deleting = null)
        {
            Merge(target, items, identity, ordering, adding, deleting, true);
        }

        /// <summary>
        /// Like ChangeWithPermanent, but permanent items are removed too; then CompletelyChanged is
        /// raised.
        /// </summary>
        public static void Update<T>(this CompletelyChangedObservableCollection<T> target, IEnumerable<T> items,
            Func<T, T, bool> identity, Func<T, T, bool> ordering)
        {
            Merge(target, items, identity, ordering, null, null, false);
            target.RaiseCompletelyChanged();
        }

        private static void Merge<T>(ObservableCollection<T> target, IEnumerable<T> items, Func<T, T, bool> identity,
            Func<T, T, bool> ordering, Action<T> adding, Action<T> deleting, bool keepPermanent)
        {
            identity = identity ?? ((x, y) => Equals(x, y));
            var list = items?.ToList() ?? new List<T>();

            foreach (var old in target.Where(x => !(keepPermanent && x is IPermanent p && p.IsPermanent) && !list.Any(y => identity(x, y))).ToList())
            {
                target.Remove(old);
                deleting?.Invoke(old);
            }

            foreach (var item in list.Where(x => !target.Any(y => identity(x, y))))
            {
                var index = 0;
                while (ordering != null && index < target.Count && ordering(item, target[index]))
                    index++;
                target.Insert(ordering == null ? target.Count : index, item);
                adding?.Invoke(item);
            }
        }
    }
}

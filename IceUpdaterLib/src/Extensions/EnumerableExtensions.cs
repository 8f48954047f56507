/*
 * Wraps any sequence in a new ObservableCollection holding its items, so bound views see later
 * additions and removals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IceUpdaterLib.Extensions {
    public static class EnumerableExtensions {
        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> source) {
            return new ObservableCollection<T>(source);
        }
    }
}

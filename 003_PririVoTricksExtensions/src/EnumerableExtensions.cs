/*
 * Collapses a sequence using a caller's match test, merging each group of matching items into one
 * item through a caller's choice function. AddIfNotExists then keeps each chosen item out of the
 * result more than once, by default equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PririVo.Tricks.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<TItem> Distinct<TItem>(this IEnumerable<TItem> collection, Func<TItem, TItem, bool> distinctPredicate, Func<TItem, TItem, TItem> distinctChooseItemFunction)
        {
            var items = collection.ToList();
            var distinctItems = new List<TItem>();

            foreach (var item in items)
            {
                // Each item scans the whole list, so the cost grows with the square of the count;
                // the item is also tested against itself.
                var duplicates = items.Where(i => distinctPredicate(item, i)).ToList();

                if (duplicates.Count > 1)
                {
                    var itemToAdd = ChooseOneBetweenDuplicates(duplicates, distinctChooseItemFunction);
                    // Other members of the same group usually rebuild it and pick the same winner,
                    // which this guard keeps from being added again.
                    distinctItems.AddIfNotExists(itemToAdd);
                }
                else
                {
                    distinctItems.AddIfNotExists(item);
                }
            }

            return distinctItems;
        }

        public static void AddIfNotExists<TItem>(this List<TItem> collection, TItem item)
        {
            if (collection.Contains(item) == false)
            {
                collection.Add(item);
            }
        }

        private static TItem ChooseOneBetweenDuplicates<TItem>(List<TItem> duplicates, Func<TItem, TItem, TItem> chooseItemFunction)
        {
            // The seed is the first duplicate, so for [a, b] the function runs on (a, a) and then
            // on that result and b.
            return duplicates.Aggregate(duplicates.First(), chooseItemFunction);
        }
    }
}

/*
 * Removes one item without shifting later elements by moving the last element into its slot, so
 * list order is not kept.
 */
using System;
using System.Collections.Generic;

namespace ZALVATIA
{
    public static class ListHelper
    {
        public static void RemoveReplaceLast<T>(this List<T> itemList, T item)
        {
            // Only the first equal item is removed: removing b from [a,b,c,d] gives [a,d,c].
            int index = itemList.IndexOf(item);
            if (index >= 0)
            {
                int lastIndex = itemList.Count-1;
                if (index != lastIndex)
                {
                    itemList[index] = itemList[lastIndex];
                }
                itemList.RemoveAt(lastIndex);
            }
        }
    }
}

using System;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Helpers to check the sort order of arrays and to find the nearest value in a sorted array
    /// </summary>
    public static class SortTools
    {
        /// <summary>
        /// Empty and single-element arrays count as sorted, and equal neighbours are allowed.
        /// </summary>
        public static bool IsSorted(int[] arr)
        {
            for (int i = 1; i < arr.Length; i++)
            {
                if (arr[i - 1] > arr[i])
                    return false;
            }
            return true;
        }

        public static bool IsSorted(string[] arr)
        {
            for (int i = 1; i < arr.Length; i++)
            {
                // string.CompareTo compares by the current culture, and a null element in front
                // throws NullReferenceException.
                if (arr[i - 1].CompareTo(arr[i]) > 0)
                    return false;
            }
            return true;
        }

        public static bool IsSortedDescending(int[] arr)
        {
            for (int i = arr.Length - 2; i >= 0; i--)
            {
                if (arr[i] < arr[i + 1])
                    return false;
            }
            return true;
        }

        public static bool IsSortedDescending(string[] arr)
        {
            for (int i = arr.Length - 2; i >= 0; i--)
            {
                if (arr[i].CompareTo(arr[i + 1]) < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// returns the index of the value in an ascending array that is nearest to the target
        /// </summary>
        public static int findIndexForValue(int[] array, int target)
        {
            // With {10, 20, 30}, target 24 gives index 1 and target 26 gives index 2. At an exact
            // midpoint such as 25 the lower index wins. A target below the first value gives 0,
            // one above the last gives the last index, and an empty array gives -1.
            int i = 0;
            for (; i < array.Length; i++)
            {
                if (array[i] == target)
                    return i;

                if (array[i] > target)
                {
                    if (i == 0 || array[i] - target < target - array[i - 1])
                        return i;
                    return i - 1;
                }
            }
            return i - 1;
        }
    }
}

/*
 * Static extension helpers for WPF code. Two methods re-pull a control's binding into the control,
 * one averages an int array while ignoring zeros, and one expands a comma-separated list of
 * numbers and ranges into UInt16 values. Two more read a public property or its type by name
 * through reflection. The methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace RFIDReaderTool.Common
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Pushes the current source value of the ItemsSource binding back into the combo box; it
        /// returns false only for a null box and true after the refresh.
        /// </summary>
        public static bool RefreshItemsSourceProperty(this ComboBox cb)
        {
            if (cb == null) { return false; }
            cb.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
            return true;
        }

        /// <summary>
        /// Refreshes the grid's DataContext binding, not ItemsSource, and skips the refresh when no
        /// binding is set on DataContext; a null grid gives false, any other grid true.
        /// </summary>
        public static bool RefreshItemsSourceProperty(this DataGrid dg)
        {
            if (dg == null) { return false; }
            if (dg.GetBindingExpression(DataGrid.DataContextProperty) != null)
                dg.GetBindingExpression(DataGrid.DataContextProperty).UpdateTarget();
            return true;
        }

        /// <summary>
        /// Averages only the non-zero entries and truncates toward zero through the int cast, so
        /// {0, 3, 4} averages 3 and 4 to 3.5 and returns 3. An all-zero array, an empty array or
        /// any exception, such as from a null array, gives 0.
        /// </summary>
        public static int NoZeroAverage(this int[] valueArray)
        {
            int value = 0;
            try
            {
                var nonZero = valueArray.Where(v => v.Equals(0) == false).ToArray();
                if (nonZero.Length > 0)
                    value = (int)nonZero.Average();
                else
                    value = 0;
            }
            catch
            {
                value = 0;
            }

            return value;
        }

        /// <summary>
        /// Used to convert a 1,65-93,101,110-123 format in to a list of numbers, it has to be from 1 to 65535.
        /// </summary>
        /// <param name="maxNumber">Default set to 65535, can be set lower if valid range is smaller with the exception of 0.</param>
        /// <returns>An empty list is returned if invalid numberString is passed.</returns>
        public static List<UInt16> NumberStringToList(this string numberString, int maxNumber = UInt16.MaxValue)
        {
            List<UInt16> returnList = new List<UInt16>();
            bool badFormat = false;

            // An empty string skips the loop and yields an empty list. Each comma entry is a
            // single number or a start-end range, and the first bad entry stops the loop and
            // clears the list: "1,5-7" gives 1,5,6,7 but "1,5-5", "1,,2" or "1-2-3" gives nothing.
            // Duplicates and order are kept as written.
            if (numberString.Length > 0)
            {
                foreach (var l in numberString.Split(','))
                {
                    UInt16 startNumber = 0;
                    UInt16 endNumber = 0;

                    if (l.Contains("-"))
                    {
                        string[] singleEntry = l.Split('-');
                        if (singleEntry.Length != 2)
                        {
                            badFormat = true;
                            break;
                        }

                        if (UInt16.TryParse(singleEntry[0], out startNumber) == false ||
                            UInt16.TryParse(singleEntry[1], out endNumber) == false ||
                            startNumber < 1 || startNumber > maxNumber ||
                            endNumber < 1 || endNumber > maxNumber ||
                            startNumber >= endNumber)
                        {
                            badFormat = true;
                            break;
                        }

                        // j is an int, so a range ending at 65535 can finish without the counter
                        // wrapping.
                        for (int j = startNumber; j <= endNumber; j++)
                        {
                            returnList.Add((UInt16)j);
                        }
                    }
                    else
                    {
                        if (UInt16.TryParse(l, out startNumber) == false ||
                            startNumber < 1 || startNumber > maxNumber)
                        {
                            badFormat = true;
                            break;
                        }

                        returnList.Add(startNumber);
                    }
                }
            }

            if (badFormat)
                returnList.Clear();

            return returnList;
        }

        /// <summary>
        /// Looks up a public property by exact name on the runtime type. An unknown name gives
        /// null, and any exception, such as from a null object or an indexed property, is swallowed
        /// and also gives null.
        /// </summary>
        public static object GetPropertyValue(this object o, string PropName)
        {
            object p = null;
            try
            {
                p = o.GetType().GetProperty(PropName) == null ? null : o.GetType().GetProperty(PropName).GetValue(o, null);
            }
            catch
            {
                return null;
            }
            return p;
        }

        /// <summary>
        /// Uses the same lookup as GetPropertyValue but returns the declared property type instead
        /// of a value, or null on a missing name or any exception.
        /// </summary>
        public static Type GetPropertyType(this object o, string PropName)
        {
            Type p = null;
            try
            {
                p = o.GetType().GetProperty(PropName) == null ? null : o.GetType().GetProperty(PropName).PropertyType;
            }
            catch
            {
                return null;
            }
            return p;
        }
    }
}

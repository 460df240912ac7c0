/*
 * Returns one of two configured values depending on whether the bound collection has any items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class EnumerableTemplatedConverter<T> : IValueConverter
    {
        public T Empty { get; set; }

        public T NotEmpty { get; set; }

        /// <summary>
        /// Reference-type sequences match IEnumerable&lt;object&gt; through covariance, while
        /// value-type ones such as List&lt;int&gt; fall to the untyped branch. Any stops at the
        /// first item. Null and non-collections give Empty, and a string counts as a collection of
        /// characters.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is IEnumerable<object> items
            ? items.Any()
                ? NotEmpty
                : Empty
            : value is IEnumerable untypedItems
                ? untypedItems.Cast<object>().Any()
                    ? NotEmpty
                    : Empty
                : Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}

/*
 * Formats a numeric rate for WPF display by multiplying it by Multiple and applying StringFormat;
 * edits coming back from the target are ignored.
 */
using Selvania.Common;
using System;
using System.Windows;
using System.Windows.Data;
namespace MelveLor.View.Converters.ValueConverters
{
    public sealed class DiscountConverter : IValueConverter
    {
        public decimal Multiple { get; set; } = 10;

        public string StringFormat { get; set; } = "0.###";

        public bool IgnoreZeroAndTen { get; set; }

        /// <summary>
        /// 转换结果
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dec = value.ToObject<decimal>();
            dec *= Multiple;
            // With IgnoreZeroAndTen false, a scaled value of exactly 0 or 10 yields null, e.g. 1 ×
            // 10 = 10 shows no text, while 0.85 × 10 = 8.5 with "0.###" gives "8.5".
            if (!IgnoreZeroAndTen && (dec == decimal.Zero || dec == 10.0M)) return null;
            else if (string.IsNullOrEmpty(StringFormat)) return dec.ToString();
            else return dec.ToString(StringFormat);
        }

        /// <summary>
        /// 反转换
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

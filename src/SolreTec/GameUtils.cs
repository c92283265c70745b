/*
 * Formats cent amounts for display with a format string from the model, and copies the client's
 * device token into the model.
 */
using System;
using System.Globalization;
using SolreTec.Common.Internal.Client;
using ZalmeNo;

namespace SolreTec
{
    public static class GameUtils
    {
        private const string DefaultFormat = "{0:0.00}";

        public static string FormatValue(long cents) => GetFormattedValueString(cents);

        public static string GetFormattedValueString(long cents)
        {
            string format = Settings.Model.GetString("ValueFormat", DefaultFormat);
            try
            {
                // Cents become decimal units under the invariant culture: 12345 with "{0:0.00}"
                // gives "123.45". An empty configured format uses the default, and a malformed one
                // is caught below.
                return string.Format(CultureInfo.InvariantCulture, string.IsNullOrEmpty(format) ? DefaultFormat : format, cents / 100m);
            }
            catch (FormatException)
            {
                return string.Format(CultureInfo.InvariantCulture, DefaultFormat, cents / 100m);
            }
        }

        public static void SetTokenDeviceKey()
        {
            Settings.Model.Set("TokenDeviceKey", GameClient.Instance.TokenHex);
        }
    }
}

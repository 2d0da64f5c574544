/*
 * Reads values from the application's appSettings section and converts them to string, bool, int
 * or float. Every typed getter returns the caller's default when a key is absent or empty, or when
 * the text fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Pelranix.BelteDex.parts
{
    class BelteDexConfig
    {
        /// <summary>
        /// Returns null when the key is absent from appSettings.
        /// </summary>
        public static string GetConfigString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
        public static string GetConfigString(string key, string defaultValue)
        {
            string returnvalue = defaultValue;
            // AppSettings returns null for a missing key, which gives defaultValue.
            try
            {
                returnvalue = GetConfigString(key) ?? defaultValue;
            }
            catch(KeyNotFoundException) { }
            return returnvalue;
        }

        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any case, with surrounding spaces. Text
        /// such as "1" or "yes" throws FormatException, so the default is kept.
        /// </summary>
        public static bool GetConfigBoolean(string key, bool defaultValue)
        {
            bool returnvalue = defaultValue;
            string value;
            try
            {
                value = GetConfigString(key);
                if (value == null || value == "")
                {
                    return defaultValue;
                }

                try
                {
                    returnvalue = Convert.ToBoolean(value);
                }
                catch (FormatException) { }
            }
            catch (KeyNotFoundException) { }
            return returnvalue;
        }

        /// <summary>
        /// Non-numeric text such as "12.5" is caught and gives the default. Text beyond the Int32
        /// range, such as "99999999999", throws OverflowException, which is not caught and reaches
        /// the caller.
        /// </summary>
        public static int GetConfigInt(string key, int defaultValue)
        {
            int returnvalue = defaultValue;
            string value;
            try
            {
                value = GetConfigString(key);
                if (value == null || value == "")
                {
                    return defaultValue;
                }

                try
                {
                    returnvalue = Convert.ToInt32(value);
                }
                catch (FormatException) { }
            }
            catch (KeyNotFoundException) { }
            return returnvalue;
        }

        /// <summary>
        /// Convert.ToSingle parses with the current culture, so "1.5" reads differently where the
        /// decimal separator is a comma.
        /// </summary>
        public static Single GetConfigFloat(string key, Single defaultValue)
        {
            Single returnvalue = defaultValue;
            string value;
            try
            {
                value = GetConfigString(key);
                if (value == null || value == "")
                {
                    return defaultValue;
                }

                try
                {
                    returnvalue = Convert.ToSingle(value);
                }
                catch (FormatException) { }
            }
            catch (KeyNotFoundException) { }
            return returnvalue;
        }

        /// <summary>
        /// Reads the appSettings value for key, returning null when the key is absent.
        /// </summary>
        public static string SetConfigString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}

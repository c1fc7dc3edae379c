using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace MileZa.SDK.Helper
{
    /// <summary>
    /// The program's registry keys: the install key the installer writes, and the user key.
    /// </summary>
    public class RegistryHelper
    {
        #region Constants
        public static readonly string UninstallMIDALINPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalriVo";
        public static readonly string UninstallMIDALINPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\CalriVo";
        public static readonly string UninstallMIDALINTimeVersionPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINTimenVersion";
        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the product's install key (its Wow6432Node twin first); null when the product is not installed.
        /// </summary>
        public static RegistryKey InitializeRegistry()
        {
            try
            {
                return Registry.LocalMachine.OpenSubKey(UninstallMIDALINPathWow64) ?? Registry.LocalMachine.OpenSubKey(UninstallMIDALINPath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => InitializeRegistry");
                return null;
            }
        }

        /// <summary>
        /// Opens, for writing, the user's key that keeps the install time stamps; created if absent.
        /// </summary>
        public static RegistryKey InitializeUserRegistry()
        {
            try
            {
                return Registry.CurrentUser.CreateSubKey(UninstallMIDALINTimeVersionPath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => InitializeUserRegistry");
                return null;
            }
        }

        /// <summary>
        /// Fills the value of each name given from the key; names the key lacks, or a null key, leave the values as they are.
        /// </summary>
        public void ReadRegistryKey(ref Dictionary<string, string> keys, RegistryKey key)
        {
            try
            {
                if (key == null)
                    return;
                foreach (string name in new List<string>(keys.Keys))
                {
                    object value = key.GetValue(name);
                    if (value != null)
                        keys[name] = Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => ReadRegistryKey");
            }
        }

        /// <summary>
        /// Writes each name and value given into the key.
        /// </summary>
        public void WriteRegistryKey(ref Dictionary<string, string> keys, RegistryKey key)
        {
            try
            {
                if (key == null)
                    return;
                foreach (KeyValuePair<string, string> pair in keys)
                    key.SetValue(pair.Key, pair.Value);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => WriteRegistryKey");
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace ShutterTimer
{
    /// <summary>
    /// Wraps IsolatedStorageSettings.ApplicationSettings. Every instance shares that one store, so
    /// values written through one AppSettings are seen by the others.
    /// </summary>
    public class AppSettings
    {
        // Our isolated storage settings
        IsolatedStorageSettings settings;

        // The key names of our settings
        const string txtTimerKeyName = "txtTimerSetting";
        /// <summary>
        /// These key strings are what gets persisted. Renaming one makes earlier saved values
        /// unreachable, and the property falls back to its default.
        /// </summary>
        const string txtRepeatKeyName = "txtRepeatSetting";
        const string txtResKeyName="txtRes";
        const string txtFlashKeyName = "txtFlash";
        const string chkBoxShutterKeyName = "chkShutterSound";
        const string chkBoxCountDownKeyName = "chkCountDownSound";
        const string chkBoxDisableLockKeyName = "chkDisableLock";
        const string trialCountValueKeyName = "TrialCount";

        // The default value of our settings
        const string txtTimerDefaultValue = "10";
        const string txtRepeatDefaultValue = "1";
        /// <summary>
        /// An empty string means no resolution has been chosen. The Settings page then selects the
        /// last listed size.
        /// </summary>
        const string txtResDefaultValue="";
        /// <summary>
        /// This must be one of "Auto", "Always" or "Disable", the values the Settings page checks
        /// for.
        /// </summary>
        const string txtFlashDefaultValue = "Auto";
        const bool chkBoxShutterDefaultValue = true;
        const bool chkBoxCountDownDefaultValue = true;
        const bool chkBoxDisableLockDefaultValue = false;
        /// <summary>
        /// TrialCount reads as 3 until a value is stored.
        /// </summary>
        const int trialCountValueDefault = 3;

        /// <summary>
        /// Constructor that gets the application settings.
        /// </summary>
        public AppSettings()
        {
            // Get the settings for this application.
            settings = IsolatedStorageSettings.ApplicationSettings;
        }

        /// <summary>
        /// Add or update a key-value pair in the settings store.
        /// </summary>
        /// <param name="Key">Key name.</param>
        /// <param name="value">Value for the key.</param>
        /// <returns>A bool indicating if something was updated.</returns>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool valueChanged = false;

            // if the key exists
            if (settings.Contains(Key))
            {
                // if the value has changed
                if (settings[Key] != value)
                {
                    // store the new value
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            // otherwise create the key.
            else
            {
                // Add is reached only when the key is absent, so it never sees a duplicate key.
                settings.Add(Key, value);
                valueChanged = true;
            }
            return valueChanged;
        }

        /// <summary>
        /// Get the current value of the setting, or if it is not found, set the 
        /// setting to the default setting.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="Key">Key name.</param>
        /// <param name="defaultValue">Value to set if Key is not already added in the Settings dictionary.</param>
        /// <returns>The value for the key.</returns>
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;
            if (settings.Contains(Key))
            {
                // The cast throws InvalidCastException if the stored object is not a T, for
                // example a key written as int and read as string.
                value = (T)settings[Key];
            }
            else
            {
                // A missing key returns defaultValue without adding it to the store.
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Save the settings.
        /// </summary>
        public void Save()
        {
            // Changes stay in memory until this writes them to isolated storage.
            settings.Save();
        }


        /// <summary>
        /// Property to get and set the txtSetting Setting Key.
        /// </summary>
        public string TimerSetting
        {
            get
            {
                return GetValueOrDefault(txtTimerKeyName, txtTimerDefaultValue);
            }
            set
            {
                // String settings are saved only when AddOrUpdateValue reports a change.
                if (AddOrUpdateValue(txtTimerKeyName, value))
                {
                    Save();
                }

            }
        }

        public string RepeatSetting
        {
            get
            {
                return this.GetValueOrDefault<string>(txtRepeatKeyName, txtRepeatDefaultValue);
            }
            set
            {
                if (AddOrUpdateValue(txtRepeatKeyName, value))
                {
                    Save();
                }
            }
        }

        public string ResSetting
        {
            get
            {
                return GetValueOrDefault(txtResKeyName, txtResDefaultValue);
            }
            set
            {
                if (AddOrUpdateValue(txtResKeyName, value))
                {
                    Save();
                }
            }
        }

        public string FlashSetting
        {
            get
            {
                return GetValueOrDefault(txtFlashKeyName, txtFlashDefaultValue);
            }
            set
            {
                if (AddOrUpdateValue(txtFlashKeyName, value))
                {
                    Save();
                }
            }
        }

        public bool CheckBoxShutter
        {
            get
            {
                return GetValueOrDefault(chkBoxShutterKeyName, chkBoxShutterDefaultValue);
            }
            set
            {
                // This saves on every set, whatever AddOrUpdateValue returns.
                AddOrUpdateValue(chkBoxShutterKeyName, value);
                Save();
            }
        }

        public bool CheckBoxCountDown
        {
            get
            {
                return GetValueOrDefault(chkBoxCountDownKeyName, chkBoxCountDownDefaultValue);
            }
            set
            {
                AddOrUpdateValue(chkBoxCountDownKeyName, value);
                Save();
            }
        }

        public bool CheckBoxDisableLock
        {
            get
            {
                return GetValueOrDefault(chkBoxDisableLockKeyName, chkBoxDisableLockDefaultValue);
            }
            set
            {
                AddOrUpdateValue(chkBoxDisableLockKeyName, value);
                Save();
            }
        }

        public int TrialCount
        {
            get
            {
                return GetValueOrDefault(trialCountValueKeyName, trialCountValueDefault);
            }
            set
            {
                AddOrUpdateValue(trialCountValueKeyName, value);
                Save();
            }
        }
    }
}

namespace FastFormatter
{
    using Microsoft.Win32;

    /// <summary>
    /// Keeps the serial number in the current user's registry and tells which version it grants.
    /// With no stored serial number the add-in is a trial of SerialNumber.DefaultTrialCount files.
    /// </summary>
    internal class SecurityManager
    {
        #region Fields
        private const string RegistryKeyName = @"Software\FastFormatter";
        private const string SerialNumberValueName = "SerialNumber";
        #endregion

        #region Properties
        /// <summary>
        /// The stored serial number, or null when none is stored. Setting it stores it.
        /// </summary>
        internal string SerialNumber
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
                {
                    return key == null ? null : key.GetValue(SerialNumberValueName) as string;
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
                {
                    key.SetValue(SerialNumberValueName, value);
                }
            }
        }

        internal FastFormatter.SerialNumber.SerialType SerialType
        {
            get
            {
                FastFormatter.SerialNumber serialNumber = this.StoredSerialNumber;
                return serialNumber == null ? FastFormatter.SerialNumber.SerialType.Trial : serialNumber.Type;
            }
        }

        internal int TrialCount
        {
            get
            {
                FastFormatter.SerialNumber serialNumber = this.StoredSerialNumber;
                return serialNumber == null ? FastFormatter.SerialNumber.DefaultTrialCount : serialNumber.TrialCount;
            }
        }

        /// <summary>
        /// The stored serial number decoded, or null when none is stored or it is not valid.
        /// </summary>
        private FastFormatter.SerialNumber StoredSerialNumber
        {
            get
            {
                string serialNumber = this.SerialNumber;
                if (serialNumber == null || !this.IsValidSerialNumber(serialNumber))
                {
                    return null;
                }
                return new FastFormatter.SerialNumber(serialNumber);
            }
        }
        #endregion

        #region Methods
        internal bool IsValidSerialNumber(string serialNumber)
        {
            return FastFormatter.SerialNumber.IsValid(serialNumber);
        }

        /// <summary>
        /// Removes the stored serial number, so the add-in is a trial again.
        /// </summary>
        internal void DeleteFullVersionEntries()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName, true))
            {
                if (key != null && key.GetValue(SerialNumberValueName) != null)
                {
                    key.DeleteValue(SerialNumberValueName);
                }
            }
        }
        #endregion
    }
}

/*
 * Reads, writes and deletes registry values and subkeys under either the current-user or the
 * local-machine hive. Each public CU/LM overload picks a hive and forwards to the shared Save,
 * Load, DeleteValue or DeleteKey method. Those open the subkey through GetKey inside a using
 * block, so the key handle is closed after every call. Types the registry does not hold directly
 * are converted first: bools become the strings "1"/"0", and int arrays are stored as their raw
 * bytes.
 */
using System;
using Microsoft.Win32;

namespace ObjectDockTray.Helpers
{
    public static class SettingsHelp
    {
        #region Private Methods
        /// <summary>
        /// Opens the subkey with write access but never creates it, so a missing subkey returns
        /// early. Passing false to RegistryKey.DeleteValue also turns a missing value into a no-op
        /// instead of an exception.
        /// </summary>
        private static void DeleteValue(string SubKey, string ValueName, RegistryKey BaseKey)
        {
            using (RegistryKey key = GetKey(BaseKey, SubKey, false, true))
            {
                if (key == null)
                    return;

                key.DeleteValue(ValueName, false);
            }

        }

        /// <summary>
        /// Normalizes the path before opening it. For example, " Software\App\ " is trimmed to
        /// "Software\App\" and then loses one trailing backslash. A blank or whitespace-only path
        /// returns null, which callers treat as "nothing to do" or "use the default".
        /// </summary>
        public static RegistryKey GetKey(RegistryKey BaseKey, string SubKey, bool CreateIfMissing, bool WriteAccessNeeded)
        {
            SubKey = SubKey.Trim();

            if (0 == SubKey.Length)
                return null;

            if (SubKey.EndsWith("\\"))
                SubKey = SubKey.Substring(0, SubKey.Length - 1);

            // With CreateIfMissing the key is created or opened, so a later write has somewhere to
            // go. Otherwise OpenSubKey yields null when the key does not exist.
            if (CreateIfMissing)
                return BaseKey.CreateSubKey(SubKey, WriteAccessNeeded ? RegistryKeyPermissionCheck.ReadWriteSubTree
                    : RegistryKeyPermissionCheck.ReadSubTree);

            return BaseKey.OpenSubKey(SubKey, WriteAccessNeeded ? RegistryKeyPermissionCheck.ReadWriteSubTree
                : RegistryKeyPermissionCheck.Default);
        }

        #endregion

        public static void DeleteValueCU(string SubKey, string ValueName)
        {
            DeleteValue(SubKey, ValueName, Registry.CurrentUser);
        }

        public static void DeleteValueLM(string SubKey, string ValueName)
        {
            DeleteValue(SubKey, ValueName, Registry.LocalMachine);
        }

        /// <summary>
        /// KeyName is the parent path opened under BaseKey, and SubKey is the child whose whole
        /// tree is removed. The single-argument DeleteSubKeyTree throws if that child does not
        /// exist.
        /// </summary>
        public static void DeleteKey(string KeyName, string SubKey, RegistryKey BaseKey)
        {
            if (0 == KeyName.Length)
                return;

            if (SubKey == "")
                return;

            using (RegistryKey key = GetKey(BaseKey, KeyName, false, true))
            {
                if (key == null)
                    return;

                key.DeleteSubKeyTree(SubKey);
            }
        }

        /// <summary>
        /// The first argument is forwarded as DeleteKey's parent path and the second as the child
        /// to remove, whatever the parameter names say.
        /// </summary>
        public static void DeleteKeyCU(string SubKey, string KeyName)
        {
            DeleteKey(SubKey, KeyName, Registry.CurrentUser);
        }

        public static void DeleteKeyLM(string SubKey, string KeyName)
        {
            DeleteKey(SubKey, KeyName, Registry.LocalMachine);
        }

        /// <summary>
        /// Creates the subkey path if needed. SetValue chooses the registry type from the runtime
        /// type of Value: a string becomes REG_SZ, a string[] REG_MULTI_SZ, a byte[] REG_BINARY and
        /// an int REG_DWORD.
        /// </summary>
        public static void Save(string SubKey, string ValueName, object Value, RegistryKey BaseKey)
        {
            using (RegistryKey key = GetKey(BaseKey, SubKey, true, true))
            {
                if (key == null)
                    return;

                key.SetValue(ValueName, Value);
            }
        }

        public static void SaveCU(string SubKey, string ValueName, string Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        public static void SaveLM(string SubKey, string ValueName, string Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        public static void SaveCU(string SubKey, string ValueName, string[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        public static void SaveLM(string SubKey, string ValueName, string[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        public static void SaveCU(string SubKey, string ValueName, byte[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        public static void SaveLM(string SubKey, string ValueName, byte[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        /// <summary>
        /// Originally for AppList tweening. If you're converting an array back and forth, use the byte[] methods instead.
        /// </summary>
        /// <param name="SubKey"></param>
        /// <param name="ValueName"></param>
        /// <param name="Value"></param>
        public static void SaveCU(string SubKey, string ValueName, int[] Value)
        {
            // The ints are written as one binary value of four bytes per element, which the int[]
            // LoadCU overload turns back into ints.
            Save(SubKey, ValueName, IntArrayToByteArray(Value), Registry.CurrentUser);
        }

        /// <summary>
        /// Originally for AppList tweening. If you're converting an array back and forth, use the byte[] methods instead.
        /// </summary>
        /// <param name="SubKey"></param>
        /// <param name="ValueName"></param>
        /// <param name="Value"></param>
        public static void SaveLM(string SubKey, string ValueName, int[] Value)
        {
            Save(SubKey, ValueName, IntArrayToByteArray(Value), Registry.LocalMachine);
        }

        public static void SaveCU(string SubKey, string ValueName, int Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        public static void SaveLM(string SubKey, string ValueName, int Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        public static void SaveCU(string SubKey, string ValueName, bool Value)
        {
            //bools are stored as the string "0" or "1"
            Save(SubKey, ValueName, Value ? "1" : "0", Registry.CurrentUser);
        }

        public static void SaveLM(string SubKey, string ValueName, bool Value)
        {
            Save(SubKey, ValueName, Value ? "1" : "0", Registry.LocalMachine);
        }

        /// <summary>
        /// Returns DefaultValue when the path is blank, the subkey is missing or the value is
        /// absent. Otherwise it returns whatever type was stored, which the typed wrappers cast
        /// directly.
        /// </summary>
        public static object Load(string SubKey, string ValueName, object DefaultValue, RegistryKey BaseKey)
        {
            using (RegistryKey key = GetKey(BaseKey, SubKey, false, false))
            {
                if (key == null)
                    return DefaultValue;

                return key.GetValue(ValueName, DefaultValue);
            }
        }

        public static string LoadCU(string SubKey, string ValueName, string DefaultValue)
        {
            return (string)Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        public static string LoadLM(string SubKey, string ValueName, string DefaultValue)
        {
            return (string)Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }


        public static string[] LoadCU(string SubKey, string ValueName, string[] DefaultValue)
        {
            return (string[])Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        public static string[] LoadLM(string SubKey, string ValueName, string[] DefaultValue)
        {
            return (string[])Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        public static byte[] LoadCU(string SubKey, string ValueName, byte[] DefaultValue)
        {
            return (byte[])Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        public static byte[] LoadLM(string SubKey, string ValueName, byte[] DefaultValue)
        {
            return (byte[])Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        /// <summary>
        /// Originally for AppList tweening
        /// </summary>
        /// <param name="SubKey"></param>
        /// <param name="ValueName"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public static int[] LoadCU(string SubKey, string ValueName, int[] DefaultValue)
        {
            // The default is converted to bytes before the lookup, so Load hands back a byte[]
            // whether or not the value exists. For example, a default of {1, 2} becomes 8 bytes
            // and comes back as {1, 2}.
            return ByteArrayToIntArray((byte[])Load(SubKey, ValueName, IntArrayToByteArray(DefaultValue), Registry.CurrentUser));
        }

        /// <summary>
        /// Originally for AppList tweening
        /// </summary>
        /// <param name="SubKey"></param>
        /// <param name="ValueName"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public static int[] LoadLM(string SubKey, string ValueName, int[] DefaultValue)
        {
            return ByteArrayToIntArray((byte[])Load(SubKey, ValueName, IntArrayToByteArray(DefaultValue), Registry.LocalMachine));
        }

        public static int LoadCU(string SubKey, string ValueName, int DefaultValue)
        {
            // A value written by the int Save overload is a DWORD, which GetValue returns boxed as
            // an int, so the unboxing cast matches.
            return (int)Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        public static int LoadLM(string SubKey, string ValueName, int DefaultValue)
        {
            return (int)Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        public static bool LoadCU(string SubKey, string ValueName, bool DefaultValue)
        {
            // Reads true only when the stored string is exactly "1", so any other string reads as
            // false. The default is converted to "1" or "0" first, so an absent value yields the
            // caller's default.
            return "1" == (string)Load(SubKey, ValueName, DefaultValue ? "1" : "0", Registry.CurrentUser);
        }

        public static bool LoadLM(string SubKey, string ValueName, bool DefaultValue)
        {
            return "1" == (string)Load(SubKey, ValueName, DefaultValue ? "1" : "0", Registry.LocalMachine);
        }

        /// <summary>
        /// Copies the ints' raw bytes in the machine's byte order. BlockCopy counts bytes, so 3
        /// ints give a 12-byte array.
        /// </summary>
        private static byte[] IntArrayToByteArray(int[] ArrayConvert)
        {
            int aSize = ArrayConvert.Length * sizeof(System.Int32);
            byte[] mData = new byte[aSize];

            Buffer.BlockCopy(ArrayConvert, 0, mData, 0, aSize);
            return mData;
        }

        /// <summary>
        /// The element count is the byte length divided by four, so a 12-byte value gives back 3
        /// ints.
        /// </summary>
        private static int[] ByteArrayToIntArray(byte[] ArrayConvert)
        {
            int aSize = ArrayConvert.Length;
            int[] returnval = new int[aSize / sizeof(System.Int32)];
            Buffer.BlockCopy(ArrayConvert, 0, returnval, 0, aSize);

            return returnval;
        }
    }
}

/*
 * Gathers static helpers that share no state and can be called in any order. They read and write
 * INI files through the kernel32 profile functions, shorten strings with an ellipsis, snap an
 * integer to a nearby target, and copy same-named public properties between objects by reflection.
 * The string read wraps the raw Win32 call so callers get a string back instead of filling a
 * buffer. The property copier calls itself to copy nested objects into fresh instances.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Jalmetro.Common.Helpers
{
    public class Utils
    {
        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI, unlike the Unicode reads declared
        /// below.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int WritePrivateProfileString(string section, string key, string val, string filePath);	//Writes a section

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode)]
        static extern int Win32GetPrivateProfileString(String section, String key, String def, System.Text.StringBuilder retVal, int size, String filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileInt(String section, String key, int def, String filePath);

        /// <summary>
        /// Reads through a 10240-character buffer whose capacity is passed as the size limit. The
        /// character count the API returns is ignored and the buffer's text is returned, so def
        /// comes back when the key is missing.
        /// </summary>
        public static string GetPrivateProfileString(string section, string key, string def, string filePath)
        {
            System.Text.StringBuilder l_sb = new System.Text.StringBuilder(10240); // creating a string-builder instance
            Win32GetPrivateProfileString(section, key, def, l_sb, l_sb.Capacity, filePath);
            return l_sb.ToString();
        }
        // Trim a string to within a specified distance and provide an ellipsis if the length exceeds MaxNumberOfChars
        public static string TrimStringWithElipsis(string s, int MaxNumberOfChars)
        {
            // Limits below 3 are raised to 3 so the ellipsis fits, and s must not be null.
            // Example: "abcdef" with 5 gives "ab...". A string exactly MaxNumberOfChars long is
            // also trimmed, so "abcd" with 4 gives "a...".
            if (MaxNumberOfChars < 3)
                MaxNumberOfChars = 3;
            if (s.Length < MaxNumberOfChars)
                return s;

            return s.Substring(0, MaxNumberOfChars - 3) + "...";
        }
        // Provide a way to snap a value
        public static int SnapValue(int CurrentValue, int SnapValue, int Distance)
        {
            // Snaps when CurrentValue lies within Distance on either side, both ends inclusive:
            // with target 50 and distance 3, values 47 through 53 become 50, while 46 and 54 come
            // back unchanged.
            if (CurrentValue < SnapValue - Distance)
                return CurrentValue;
            if (CurrentValue > SnapValue + Distance)
                return CurrentValue;

            return SnapValue;
        }
        /// <summary>
        /// using reflection, copy all properties of a class
        /// </summary>
        public sealed class PropertyHelper
        {
            public static void CopyClassPublicProperties(object From, object To)
            {
                // Copying an object onto itself, or from or to null, does nothing.
                if (From == To || From == null || To == null)
                    return;

                PropertyInfo[] FromProperties = From.GetType().GetProperties();
                if (FromProperties == null)
                    return;

                PropertyInfo[] ToProperties = To.GetType().GetProperties();
                if (ToProperties == null)
                    return;

                // Matches properties by name only, comparing every source property with every
                // destination property; both sides must be readable and writable.
                foreach (PropertyInfo FromProp in FromProperties)
                {
                    foreach (PropertyInfo ToProp in ToProperties)
                    {
                        if (FromProp.Name == ToProp.Name)
                        {
                            if (FromProp.CanRead && FromProp.CanWrite && ToProp.CanRead && ToProp.CanWrite)
                            {
                                object FromValue = FromProp.GetValue(From, null);
                                object ToValue = FromValue;
                                // Values, and objects with no parameterless constructor (such as
                                // strings and arrays), are set as they are; other objects are
                                // copied into a new instance.
                                if (FromValue != null && !FromProp.PropertyType.IsValueType && FromProp.PropertyType.GetConstructor(Type.EmptyTypes) != null)
                                {
                                    // The new instance is of the declared property type, not the
                                    // runtime type of the value, and a recursive call fills it
                                    // before it is assigned.
                                    ToValue = Activator.CreateInstance(FromProp.PropertyType);
                                    CopyClassPublicProperties(FromValue, ToValue);
                                }
                                // Assignment errors, such as a value the destination property's
                                // type can't accept, are swallowed so the remaining properties
                                // still copy.
                                try
                                {
                                    ToProp.SetValue(To, ToValue, null);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }
    }
}

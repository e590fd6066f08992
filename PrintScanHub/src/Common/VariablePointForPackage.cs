using System;
using System.IO;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Values that the installer package fixes for this program (its "variable points"), such as
    /// which features it has. They are read from the plain file VariablePoint.txt beside the
    /// program, one "name=value" a line.
    /// </summary>
    public static class VariablePointForPackage
    {
        private const string FILE_NAME = "VariablePoint.txt";

        /// <summary>
        /// The result of GetValue.
        /// </summary>
        public enum ERROR_STATE
        {
            NONE,
            FILE_NOT_FOUND,
            VALUE_NOT_FOUND
        }

        /// <summary>
        /// Reads the value of name into value. When the file or the name is missing, value is set
        /// to defaultValue's text if one is given and is left as it is otherwise.
        /// </summary>
        public static ERROR_STATE GetValue(string name, ref string value, object defaultValue = null)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME);
            ERROR_STATE state = ERROR_STATE.FILE_NOT_FOUND;

            if (File.Exists(path))
            {
                state = ERROR_STATE.VALUE_NOT_FOUND;
                foreach (string line in File.ReadAllLines(path))
                {
                    int index = line.IndexOf('=');
                    if (index > 0 && line.Substring(0, index).Trim() == name)
                    {
                        value = line.Substring(index + 1).Trim();
                        return ERROR_STATE.NONE;
                    }
                }
            }

            if (defaultValue != null)
            {
                value = defaultValue.ToString();
            }
            return state;
        }
    }
}

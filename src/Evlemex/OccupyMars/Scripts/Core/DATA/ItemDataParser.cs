/*
 * Parses floats from save data. Saves whose version passes the culture validator are parsed with
 * the current culture. Other saves have commas turned into dots and are parsed with the invariant
 * culture.
 */
using System.Globalization;

namespace Evlemex.OccupyMars.Scripts.Core.DATA
{
    public class ItemDataParser
    {
        public static float ParseFloat(string value)
        {
            if (DataManager.Instance.SaveFileManager.SaveCultureVersionValidator.ValidateVersion(
                    DataManager.Instance.SaveFileManager.SaveVersion))
            {
                // float.Parse without a provider uses the current thread culture.
                return float.Parse(value);
            }
            
            // Example: "3,5" becomes "3.5" and parses as 3.5. Text that cannot be parsed throws
            // FormatException.
            return float.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads only value[0] and value[1]; a shorter array throws IndexOutOfRangeException, and
        /// extra elements are ignored.
        /// </summary>
        public static float[] ParseDataFloat(string[] value)
        {
            var newValue = new float[2];
            
            if (DataManager.Instance.SaveFileManager.SaveCultureVersionValidator.ValidateVersion(
                    DataManager.Instance.SaveFileManager.SaveVersion))
            {
                newValue[0] = float.Parse(value[0]);
                newValue[1] = float.Parse(value[1]);
            }
            else
            {
                newValue[0] = float.Parse(value[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                newValue[1] = float.Parse(value[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            
            return newValue;
        }
    }
}

/*
 * Turns a Windows locale identifier into the framework's cached, read-only CultureInfo.
 */
using System.Globalization;

namespace SoftwareUpdate
{
    public class CultureSetter
    {
        public static CultureInfo GetCultureInfo(int lcid)
        {
            return CultureInfo.GetCultureInfo(lcid);
        }
    }
}

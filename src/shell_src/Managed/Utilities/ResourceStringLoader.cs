/*
 * Looks up localized strings by resource id. The instance form keeps the locale id and the
 * resource base name, and the static form takes them on each call.
 */
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;
using SoftwareUpdate;

namespace ManagedUtilities
{
    public class ResourceStringLoader
    {
        protected int mLCID;
        protected string mResFile;
        public ResourceStringLoader(int lcid, string resFile)
        {
            mLCID = lcid;
            mResFile = resFile;
        }

        public string LoadString(string resId)
        {
            // A new ResourceManager is built on each call against the executing assembly, so
            // mResFile must name a resource base in that assembly.
            ResourceManager rm = new ResourceManager(mResFile, Assembly.GetExecutingAssembly());
            CultureInfo info = CultureSetter.GetCultureInfo(mLCID);
            // When resId is missing for the culture, the usual ResourceManager fallback applies.
            // It returns null if no culture has the id.
            return rm.GetString(resId, info);
        }

        public static string LoadString(int lcid, string resFile,
            string resId)
        {
            ResourceManager rm = new ResourceManager(resFile, Assembly.GetExecutingAssembly());
            CultureInfo info = CultureSetter.GetCultureInfo(lcid);
            return rm.GetString(resId, info);
        }
    }
}

using System;
using System.Linq;
using System.Reflection;

namespace PrivaTix.Common.Helper
{
    public static class ApplicationExtension
    {
        /// <summary>
        /// Get the firmen from the application assembly
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns>return the firmen of the application assembly</returns>
        public static string GetCompanyName(this Assembly assembly) {
            string ret = string.Empty;
            object[] companyAttributes = assembly.GetCustomAttributes(
                          typeof(AssemblyCompanyAttribute),
                          true
                          );

            // Stays empty when the assembly carries no company attribute; only the first attribute
            // found is read.
            if (companyAttributes != null && companyAttributes.Length > 0) {
                AssemblyCompanyAttribute attr = companyAttributes[0] as AssemblyCompanyAttribute;
                if (attr != null) {
                    ret = attr.Company;
                }
            }

            return ret;
        }

        /// <summary>
        /// Formats the version number of the application
        /// into a standard format.
        /// </summary>
        /// <param name="assembly">Application assembly</param>
        /// <returns>Application Version Number</returns>
        public static string GetFormattedVersion(this Assembly assembly) {
            string ret = string.Empty;

            // Any failure, such as a null Version, is swallowed here and the method returns an
            // empty string.
            try {
                Version version = assembly.GetName().Version;
                ret = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            } catch {
            }

            return ret;
        }

    }
}

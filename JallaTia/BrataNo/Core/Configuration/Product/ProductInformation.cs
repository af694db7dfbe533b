/*
 * Provides fixed product and company names and a version read from the entry assembly's file
 * version attribute. The attribute is read once and cached in static fields. MajorVersion,
 * MinorVersion and BuildVersion each call CreateBuildVersion first, and SoftwareVersion joins the
 * first two as major.minor.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BrataNo.Core.Configuration.Product
{
    public class ProductInformation
    {
        /// <summary>
        /// Null means the version has not been read yet; the -1 values mark major and minor as not
        /// yet parsed.
        /// </summary>
        static private string AssemblyBuildVersion = null;
        static private int AssemblyMajorVersion = -1;
        static private int AssemblyMinorVersion = -1;

        public static string ProductName 
        { 
            get 
            { 
                return "JallaTia"; 
            } 
        }
        public static string CompanyName 
        { 
            get 
            { 
                return "Elmerix"; 
            } 
        }
        public static string SoftwareVersion
        {
            get
            {
                return MajorVersion + "." + MinorVersion;
            }
        }
        public static string MajorVersion
        {
            get
            {
                CreateBuildVersion();
                return AssemblyMajorVersion.ToString();
            }
        }
        public static string MinorVersion
        {
            get
            {
                CreateBuildVersion();
                return AssemblyMinorVersion.ToString();
            }
        }
        public static string BuildVersion
        {
            get
            {
                CreateBuildVersion();
                return AssemblyBuildVersion;
            }
        }

        static private void CreateBuildVersion()
        {
            // Only the first call reads the assembly; later calls return at once because the build
            // string is already set.
            if (AssemblyBuildVersion == null)
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                AssemblyFileVersionAttribute fileVersionAttribute = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)[0] as AssemblyFileVersionAttribute;
                AssemblyBuildVersion = fileVersionAttribute.Version;

                try
                {
                    string versionPattern = @"[0-9]+";

                    MatchCollection matchCollection = Regex.Matches(AssemblyBuildVersion, versionPattern);
                    // At least three numeric parts are required; with 3.1 alone the count is 2,
                    // the fields stay -1 and the check below throws.
                    if (matchCollection.Count > 2)
                    {
                        int majorVersion = Int32.Parse(matchCollection[0].Value);
                        int minorVersion = Int32.Parse(matchCollection[1].Value);

                        AssemblyMajorVersion = majorVersion;
                        AssemblyMinorVersion = minorVersion;
                    }

                    if (AssemblyMajorVersion < 0 || AssemblyMinorVersion < 0)
                    {
                        throw new ApplicationException("Failed to parse build version string " + AssemblyBuildVersion);
                    }
                }
                catch (Exception e)
                {
                    // Parse errors, such as a number too large for Int32, and the exception thrown
                    // above both end up rethrown here as an ApplicationException that carries the
                    // version string.
                    throw new ApplicationException("Failed to parse build version string " + AssemblyBuildVersion + ". Error: " + e.Message);
                }
            }
        }
    }
}

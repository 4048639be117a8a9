/*
 * Writes a ZIPINFO.INI file into the given directory that records the machine and current user,
 * the license number, and the property values of a company record and one or two fiscal-year
 * records. CreateZipInfoFile builds an in-memory IniData one section at a time. WriteSysinfo fills
 * the Sysinfo section and _writeProperties turns each record into key/value pairs. The finished
 * data is then written to disk in a single call.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Reflection;
using IniParser;
using IniParser.Model;
using PotensDatabase;
using PotensInterface;
using log4net;

namespace Paketeraren
{
    public class InfoFileCreator
    {
        /// <summary>
        /// Sections are added in the order Sysinfo, Licensinnehavare, Företag, Räkenskapsår1, then
        /// Räkenskapsår2 only when rekar2 is not null; foretag and rekar are read without a null
        /// check.
        /// </summary>
        public static void CreateZipInfoFile(ILog log, string path, string licenseNumber, FORETAG foretag, REKAR rekar, REKAR rekar2)
        {
            var fileName = Path.Combine(path, "ZIPINFO.INI");

            IniData data = new IniData();
            var section = new SectionData("Sysinfo");
            WriteSysinfo(section);
            data.Sections.Add(section);

            section = new SectionData("Licensinnehavare");
            section.Keys.AddKey("Licensnr", licenseNumber);
            data.Sections.Add(section);

            section = new SectionData("Företag");
            _writeProperties<FORETAG>(section, foretag);
            data.Sections.Add(section);

            section = new SectionData("Räkenskapsår1");
            _writeProperties<REKAR>(section, rekar);
            data.Sections.Add(section);

            if (rekar2 != null)
            {
                section = new SectionData("Räkenskapsår2");
                _writeProperties<REKAR>(section, rekar2);
                data.Sections.Add(section);
            }

            // Nothing reaches the disk until the finished IniData is handed to the parser here.
            FileIniDataParser fileIniData = new FileIniDataParser();
            fileIniData.WriteFile(fileName, data);
        }

        private static void WriteSysinfo(SectionData section)
        {
            section.Keys.AddKey("MachineName", Environment.MachineName);
            section.Keys.AddKey("OSVersion", Environment.OSVersion.ToString());
            section.Keys.AddKey("UserDomainName", Environment.UserDomainName);
            section.Keys.AddKey("UserName", Environment.UserName);
            // Building a domain PrincipalContext can throw when no domain is reachable, and a null
            // from FindByIdentity makes the property access throw; in each case the catch stores
            // the plain account name under both keys.
            try
            {
                UserPrincipal userPrincipal = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain), Environment.UserName);
                section.Keys.AddKey("UserDisplayName", userPrincipal.DisplayName);
                section.Keys.AddKey("UserPrincipalName", userPrincipal.UserPrincipalName);
            }
            catch (Exception)
            {
                section.Keys.AddKey("UserDisplayName", Environment.UserName);
                section.Keys.AddKey("UserPrincipalName", Environment.UserName);
            }
            section.Keys.AddKey("UserInteractive", Environment.UserInteractive.ToString());
            section.Keys.AddKey("DotNetVersion", Environment.Version.ToString());
        }

        /// <summary>
        /// Copies the public properties of the declared type T, not the record's runtime type, into
        /// the section as name and ToString() value. A property is kept only if it lacks
        /// PotensTransferIgnoreAttribute, its type is not an interface, and its type is either a
        /// non-class type (numbers, enums, structs, nullables) or System.String. For example, an
        /// int property holding 5 becomes its name with value 5, while a null string or an empty
        /// int? is left out.
        /// </summary>
        private static void _writeProperties<T>(SectionData section, T record)
        {
            PropertyInfo[] properties = typeof(T).GetProperties();
            foreach (PropertyInfo pinfo in properties)
            {
                if (!Attribute.IsDefined(pinfo, typeof(PotensTransferIgnoreAttribute)) && pinfo.PropertyType.IsInterface == false)
                {
                    if (pinfo.PropertyType.IsClass == false || pinfo.PropertyType.Name == "String" && pinfo.PropertyType.Namespace == "System")
                    {
                        var objectValue = pinfo.GetValue(record);
                        if (objectValue != null)
                            section.Keys.AddKey(pinfo.Name, objectValue.ToString());
                    }
                }
            }
        }
    }
}

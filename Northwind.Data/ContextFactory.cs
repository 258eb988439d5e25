/*
 * Creates LINQ to SQL data contexts, each with a new SQL Server connection and the same XML
 * mapping source. The mapping is read once, when the class is first used: an app setting names an
 * embedded resource, which is loaded from a named assembly, with a built-in default name as
 * fallback. The connection string comes from configuration and falls back to a constant when it is
 * missing or empty. Every CreateDataContext call returns a new context, so callers share no change
 * tracking.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Northwind.Data
{
    public static class ContextFactory
    {
        /// <summary>
        /// Built in the static initializer, so an error while loading the mapping surfaces as a
        /// TypeInitializationException on first use and leaves the class unusable for the rest of
        /// the process.
        /// </summary>
        private static readonly MappingSource _mappingSrc = CreateMappingSource();

        public static NorthwindContext CreateDataContext()
        {
            return new NorthwindContext(CreateConnection(), _mappingSrc);
        }

        private static IDbConnection CreateConnection()
        {
            ConnectionStringSettings connStringSetting = ConfigurationManager.ConnectionStrings[Constants.ConnectionStringKey];
            // The ConnectionStrings indexer returns null for an unknown key, so this guard turns a
            // missing entry into a null string and falls through to the default.
            string connString = connStringSetting == null ? null : connStringSetting.ConnectionString;
            if (String.IsNullOrEmpty(connString))
            {
                connString = Constants.ConnectionString; // use default connection string
            }
            return new SqlConnection(connString);
        }

        private static MappingSource CreateMappingSource()
        {
            string mappingSource = ConfigurationManager.AppSettings[Constants.MappingSourceKey];
            if (string.IsNullOrEmpty(mappingSource))
            {
                mappingSource = Constants.DefaultMappingSource;
            }

            // Loads the assembly by its simple name through normal assembly resolution.
            Assembly assembly = Assembly.Load(Constants.MappingAssembly);
            Stream stream = null;
            if (assembly != null)
                stream = assembly.GetManifestResourceStream(mappingSource);
            // If the configured resource name is not found, the default name is tried before
            // giving up.
            if (stream == null)
                stream = assembly.GetManifestResourceStream(Constants.DefaultMappingSource);

            if (stream == null)
            {
                throw new InvalidOperationException(
                    String.Format(
                        "The XML mapping file [{0}] \r\nmust be an embedded resource in the TransferObjects project.",
                        mappingSource));
            }

            return XmlMappingSource.FromStream(stream);
        }

        private static class Constants
        {
            internal const string ConnectionStringKey = "nwConnection";
            internal const string ConnectionString = @"server=.; initial catalog=northwind; integrated security=SSPI";

            internal const string MappingSourceKey = "nwMapping";
            internal const string MappingAssembly = "Northwind.Data.DTO";

            internal const string MappingSource = @"northwindMapping.xml";

            internal static string DefaultMappingSource
            {
                // Resource names take the form assembly name plus file name, here giving
                // "Northwind.Data.DTO.northwindMapping.xml".
                get { return MappingAssembly + "." + MappingSource; }
            }
        }
    }
}

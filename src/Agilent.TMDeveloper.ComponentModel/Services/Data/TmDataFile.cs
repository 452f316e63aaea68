using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;

using Agilent.TMDeveloper.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// Reads and writes the files in which the file adapters keep data components: an XML file
    /// holding a data set with its schema, whose one table is the data component and whose
    /// extended properties are the adapter's information about it (its type, name, time stamp...).
    /// </summary>
    internal static class TmDataFile
    {
        /// <summary>
        /// Writes a data component and the adapter's information about it to a file, creating
        /// the file's folder if needed.
        /// </summary>
        /// <param name="file">The full name of the file.</param>
        /// <param name="dataSetName">The name of the data set written.</param>
        /// <param name="data">The data component.</param>
        /// <param name="information">The adapter's information, name to text.</param>
        internal static void Write(string file, string dataSetName, DataTable data, IDictionary information)
        {
            if (data.TableName.Length == 0)
            {
                data.TableName = data.GetType().Name;
            }

            DataSet dataSet = new DataSet(dataSetName);
            foreach (DictionaryEntry entry in information)
            {
                dataSet.ExtendedProperties[entry.Key] = entry.Value;
            }
            dataSet.Merge(data, false, MissingSchemaAction.Add);

            try
            {
                string directory = Path.GetDirectoryName(file);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                dataSet.WriteXml(file, XmlWriteMode.WriteSchema);
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException("Unable to write the data file '" + file + "'.", ex);
            }
        }

        /// <summary>
        /// Reads a file written by <see cref="Write"/>.
        /// </summary>
        /// <param name="file">The full name of the file.</param>
        /// <returns>
        ///     The data set read: its extended properties are the adapter's information, its
        ///     first table the stored data.
        /// </returns>
        internal static DataSet Read(string file)
        {
            DataSet dataSet = new DataSet();
            try
            {
                dataSet.ReadXml(file, XmlReadMode.ReadSchema);
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException("Unable to read the data file '" + file + "'.", ex);
            }

            if (dataSet.Tables.Count != 1)
            {
                throw new DataComponentSerializationException("The data file '" + file + "' does not hold one table.");
            }
            return dataSet;
        }

        /// <summary>
        /// Finds a stored data component's type: by its assembly-qualified name, else among the
        /// assemblies already loaded.
        /// </summary>
        /// <param name="typeName">The full name of the type.</param>
        /// <param name="assemblyName">The full name of the type's assembly.</param>
        /// <returns>The type, or null if it cannot be found.</returns>
        internal static Type ResolveType(string typeName, string assemblyName)
        {
            if (String.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null)
            {
                return type;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == assemblyName)
                {
                    type = assembly.GetType(typeName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a data component of a type and loads the stored data into it. The stored
        /// columns must all exist in the type, with the same data types.
        /// </summary>
        /// <param name="stored">The data set read from a file.</param>
        /// <param name="type">The type of the data component, a <see cref="DataTable"/>.</param>
        /// <returns>The data component.</returns>
        internal static DataTable Load(DataSet stored, Type type)
        {
            DataTable source = stored.Tables[0];
            try
            {
                DataTable data = (DataTable)Activator.CreateInstance(type);
                data.TableName = source.TableName;
                data.Merge(source, false, MissingSchemaAction.Error);
                foreach (DictionaryEntry entry in source.ExtendedProperties)
                {
                    data.ExtendedProperties[entry.Key] = entry.Value;
                }
                data.AcceptChanges();
                return data;
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException(
                    "The stored data '" + source.TableName + "' cannot be loaded as " + type.FullName + ": " + ex.Message, ex);
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Data;
using System.IO;

using Agilent.TMDeveloper.ComponentModel.Exceptions;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
    /// <summary>
    /// A resource name adapter that reads and writes the resource name redirection data as an XML
    /// file, in the form made by <see cref="ResourceNameManager.CreateFormattedDataSet"/>:
    /// <code>
    /// &lt;ResourceNameRedirection&gt;
    ///   &lt;NameRedirection&gt;
    ///     &lt;ResourceKind&gt;Any&lt;/ResourceKind&gt;
    ///     &lt;Name&gt;Dmm&lt;/Name&gt;
    ///     &lt;RedirectedName&gt;Dmm34401&lt;/RedirectedName&gt;
    ///   &lt;/NameRedirection&gt;
    /// &lt;/ResourceNameRedirection&gt;
    /// </code>
    /// </summary>
    [DesignerCategory("Code")]
    public class ResourceNameXmlFileAdapter : ResourceNameFileAdapter
    {
        /// <summary>
        /// Gets or sets the file containing resource name redirect data; the data are read again
        /// when it changes.
        /// </summary>
        public override string NameRedirectionFile
        {
            get { return base.NameRedirectionFile; }
            set
            {
                string filename = base.NameRedirectionFile;
                base.NameRedirectionFile = value;
                if (filename != base.NameRedirectionFile)
                {
                    OnDataChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the default file name: an XML file.
        /// </summary>
        protected override string DefaultNameRedirectionDataFile
        {
            get { return "ResourceNameRedirection.xml"; }
        }

        /// <summary>
        /// Reads the redirection data from the file; no file means no redirection.
        /// </summary>
        /// <returns>The redirection data.</returns>
        protected internal override DataSet Refresh()
        {
            DataSet data = ResourceNameManager.CreateFormattedDataSet();
            string filename = GetFilename();

            if (File.Exists(filename))
            {
                try
                {
                    data.ReadXml(filename, XmlReadMode.IgnoreSchema);
                }
                catch (Exception ex)
                {
                    throw new DataComponentSerializationException(
                        "Unable to read the resource name redirection file '" + filename + "'.", ex);
                }
            }
            return data;
        }

        /// <summary>
        /// Writes the redirection data to the file.
        /// </summary>
        /// <param name="data">The redirection data.</param>
        protected internal override void Save(DataSet data)
        {
            string filename = GetFilename();

            UnsubscribeFileChangeEvents();
            try
            {
                CreateDirectory(filename);
                data.WriteXml(filename, XmlWriteMode.IgnoreSchema);
            }
            catch (DataComponentSerializationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DataComponentSerializationException(
                    "Unable to write the resource name redirection file '" + filename + "'.", ex);
            }
            finally
            {
                SubscribeFileChangeEvents();
            }
            OnDataChanged(EventArgs.Empty);
        }
    }
}

/*
 * Reads and writes the equipment configuration as an XML file, using the path supplied by the
 * file-adapter base. Save turns the adapter's ConfigurationInfo into an XmlDocument through
 * Serialize and writes it to that file. Refresh clears the configuration's assets and rebuilds
 * them from the file with a serializer obtained from EquipmentConfigurationSerializationManager.
 * Both share the Errors list with the base class: Refresh empties it through BeginRefresh, while
 * Serialize only appends to it. The throwException flag chooses between raising wrapped exceptions
 * and only tracing them.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Serialization;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Stores configuration data in an XML file and provides read/write access.
    /// </summary>
    public class EquipmentConfigurationXmlFileAdapter : EquipmentConfigurationFileAdapter
    {
        /// <summary>
        /// Constructs a new EquipmentConfigurationXmlFileAdapter instance.
        /// </summary>
        public EquipmentConfigurationXmlFileAdapter()
        {
            Initialize();
        }

        /// <summary>
        /// Constructs a new EquipmentConfigurationXmlFileAdapter instance.
        /// </summary>
        protected EquipmentConfigurationXmlFileAdapter(IServiceContainer serviceContainer)
            : base(serviceContainer)
        {
            Initialize();
        }

        /// <summary>
        /// Saves the station configuration in XML format to a file.
        /// </summary>
        /// <param name="throwException">Determine whether this method should throw the exception. </param>
        protected internal override void Save(bool throwException)
        {
            // The watcher is detached during the write so that this adapter's own write does not
            // reach the file-change handler and raise DataChanged. The finally block re-arms it
            // whether or not the write succeeded.
            UnsubscribeFileChangeEvents();

            // Serialize out to XML the information retained by this service, and dump it to file.
            string file = GetFilename();

            try
            {
                ConfigurationInfo configurationInfo = 
                    EquipmentManager.Dom.GetConfiguration(this);
                // Serialize does not throw on serialization failures; it records them in Errors
                // and returns the document as far as it was built.
                XmlDocument doc = Serialize(configurationInfo);

                // CreateDirectory uses the directory part of the given path, so passing the file
                // name creates the folder that will hold the file.
                CreateDirectory(file);

                doc.Save(file);

                // The dirty flag is cleared only after doc.Save returns, so a failed write leaves
                // the configuration marked as changed.
                configurationInfo.ClearIsDirty();
            }
            catch (Exception e)
            {
                // With throwException set, the failure is traced at Error level and rethrown
                // wrapped in a SerializationException. Otherwise it is traced as a warning and
                // swallowed, and the configuration stays dirty.
                if (throwException)
                {
                    if (TmTraceSwitch.StationSwitch.TraceError)
                    {
                        Trace.Write(
                            new TmTraceEntry(this,
                                             TmTraceSwitch.StationSwitch,
                                             TmTraceLevel.Error,
                                             new SerializationException(
                                                 String.Format(Resources.Culture,
                                                               Resources.SerializationException,
                                                               "Save on file " + file),
                                                             e
                                                 )));
                    }
                    throw new SerializationException(
                        String.Format(Resources.SerializationException, "Save on " + file), e);
                }

                if (TmTraceSwitch.StationSwitch.TraceWarning)
                {
                    Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch,
                                                 TmTraceLevel.Warning, e,
                                                 "Ignored an exception: serialization error while saving to file, " +
                                                 file + ", encountered: " + e.Message));
                }
            }
            finally
            {
                SubscribeFileChangeEvents();
            }
        }

        /// <summary>
        /// Refresh handler - this re-initializes the in-memory configuration recipe.
        /// </summary>
        protected internal override void Refresh(bool throwException)
        {
            // The manager is bound to the shared Dom and to this adapter's own ConfigurationInfo,
            // which the deserializer fills.
            EquipmentConfigurationSerializationManager manager =
                new EquipmentConfigurationSerializationManager(
                    EquipmentManager.Dom,
                    EquipmentManager.Dom.GetConfiguration(this));

            string file = GetFilename();
            string errorStr = string.Format("While reading file, {0}.", file);

            // Locking on this object makes the reload wait for, and block, the file-name setter
            // and the file-change handler in the base class, which take the same lock.
            lock (this)
            {
                bool success = false;
                try
                {
                    // BeginRefresh empties Errors and marks the configuration as refreshing and
                    // not yet refreshed, so any error recorded after this call comes from this
                    // reload.
                    BeginRefresh();

                    //First clear the station configuration
                    EquipmentManager.Dom.GetConfiguration(this).Assets.Clear();

                    // Read all of the contents of the configuration file into an XML document.
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    // The loaded document is pushed onto the context stack so the serializer can
                    // reach it; the finally block pops it.
                    manager.Context.Push(doc);

                    XmlDomSerializer xmlSerializer = (XmlDomSerializer) manager.GetSerializer(
                        typeof (ConfigurationInfo), typeof (XmlDomSerializer));

                    // For each station configuration node, deserialize it.
                    xmlSerializer.Deserialize(manager, doc.DocumentElement);

                    Errors.AddRange(manager.Errors);
                    // Errors the manager reported without throwing still make the refresh
                    // unsuccessful, so EndRefresh leaves the dirty flag as it is.
                    success = (manager.Errors.Count > 0) ? false : true;
                }
                catch (FileNotFoundException fe)
                {
                    // A missing file counts as success: the assets were already cleared, so the
                    // result is an empty configuration and EndRefresh clears the dirty flag. With
                    // throwException set, the original FileNotFoundException is recorded and
                    // rethrown unchanged.
                    success = true;
                    if (throwException)
                    {
                        Errors.Add(fe);
                        throw;
                    }
                    if (TmTraceSwitch.StationSwitch.TraceInfo)
                    {
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Info, fe,
                            String.Format("During deserialization from, {0}. Exception ignored.", GetFilename())));
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    Errors.Add(e);

                    int lineNumber = 0;

                    if (throwException)
                    {
                        throw new FileDeserializationException(
                            file,
                            lineNumber,
                            errorStr,
                            e);
                    }

                    if (TmTraceSwitch.StationSwitch.TraceError)
                    {
                        Trace.Write(new TmTraceEntry(this, TmTraceSwitch.StationSwitch, TmTraceLevel.Error, e,
                            String.Format("During deserialization from, {0}. Exception ignored.", GetFilename())));
                    }
                }
                finally
                {
                    // EndRefresh runs on every path, including rethrown exceptions, so
                    // IsRefreshing is reset even when the load fails.
                    EndRefresh(success);

                    manager.Context.Pop();
                }

                // Reached only when no exception escaped. With throwException set, errors the
                // manager reported are raised as a FileDeserializationException around the first
                // recorded error.
                if (throwException && (Errors.Count > 0))
                {
                     int lineNumber = 0;

                     throw new FileDeserializationException(
                        file, 
                        lineNumber,
                        errorStr,
                        Errors[0] as Exception);
                }
            }
        }

        /// <summary>
        /// Gets the supported file extensions for an equipment configuration XML file adapter.
        /// </summary>
        /// <returns>The supported file extensions.</returns>
        protected override string GetFileExtension()
        {
            // Overrides the empty extension returned by the file-adapter base.
            return ".xml";
        }

        private void Initialize()
        {
        }

        private XmlDocument Serialize(ConfigurationInfo configurationInfo)
        {
            // A separate manager is built for writing; Save passes in the same configuration
            // object that this manager is bound to.
            EquipmentConfigurationSerializationManager manager =
                new EquipmentConfigurationSerializationManager(
                    EquipmentManager.Dom,
                    EquipmentManager.Dom.GetConfiguration(this));

            // Create a temporary XML document, register it with the serialization manager, and setup
            // configuration settings for our XML serializer.
            XmlDocument doc = new XmlDocument();
            manager.Context.Push(doc);
            XmlDomSerializer.XmlFormatContext xmlFormatContext =
                new XmlDomSerializer.XmlFormatContext();
            // These settings drop XML namespaces, name elements after properties, and write type
            // attributes with the assembly name and version.
            xmlFormatContext.SuppressAllNamespaces = true;
            xmlFormatContext.UsePropertyNamesForElements = true;
            xmlFormatContext.TypeFormat =
                XmlDomSerializer.XmlFormatContext.TypeAttributeFormat.AssemblyNameVersion;
            manager.Context.Push(xmlFormatContext);

            try
            {
                // Obtain our reflected serializer.
                XmlDomSerializer xmlSerializer = (XmlDomSerializer) manager.GetSerializer(
                    configurationInfo.GetType(), typeof (XmlDomSerializer));

                // Serialize our root configuration manager, and add it to the document already in the context.
                XmlNode rootNode = (XmlNode) xmlSerializer.Serialize(manager, configurationInfo);
                doc.AppendChild(rootNode);
            }
            catch (Exception e)
            {
                // The failure is recorded instead of thrown, so the caller gets back a document
                // that may have no root element.
                Errors.Add(e);
            }
            finally
            {
                Errors.AddRange(manager.Errors);
                // The two pops undo the two pushes in reverse order: first the format context,
                // then the document.
                manager.Context.Pop();
                manager.Context.Pop();
            }

            return doc;
        }
    }
}

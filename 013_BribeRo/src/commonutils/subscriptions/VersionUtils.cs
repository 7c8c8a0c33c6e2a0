/*
 * Writes a component list to components.xml in a folder and reads it back, and pushes component
 * settings into the native Import library. SerializeComponents and DeserializeComponents share the
 * fixed file name, so one reads what the other wrote. Reading never returns null: a missing file,
 * a failure or a null result all give an empty list. The four Update methods use one pattern. Each
 * locks on the Import type, creates an Import, copies each Component into an ELProgramItem, and
 * passes that list with a new Services object to a single setter. Errors are logged and traced,
 * never thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BribeRo.datacontracts.subscriptions;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ELProgramItems = PelveRix.Services.ELProgramItems;
using ELProgramItem = PelveRix.Services.ELProgramItem;
using Services = PelveRix.Services;
using BribeRo.datacontracts;
using PelveRix.EasyLanguage;


namespace BribeRo.commonutils.subscriptions
{
    public class VersionUtils
    {
        /// <summary>
        ///          Serializes a list of components to a given path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="components"></param>
        public static void SerializeComponents(String path, List<Component> components)
        {
            // Any failure is logged and swallowed, so the caller cannot tell whether the file was
            // written: building the serializer, opening the file, or writing.
            try
            {
                XmlSerializer writer = new XmlSerializer(typeof(List<Component>));
                // The file name is fixed and must match the one DeserializeComponents looks for in
                // the same folder.
                String filepath = Path.Combine(path, "components.xml");
                // Creates or overwrites the file with UTF-8 encoding; a folder that does not exist
                // makes this throw, and the catch below handles it.
                XmlTextWriter xmlWriter = new XmlTextWriter(filepath, Encoding.UTF8);
                // The inner try/finally releases the file handle even when Serialize throws,
                // though a partly written file can be left behind.
                try
                {
                    writer.Serialize(xmlWriter, components);
                }
                finally
                {
                    // Flush before Close so buffered output reaches the file.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
            catch (Exception e)
            {
                com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error serializing components", e);
                System.Diagnostics.Trace.TraceError("Error serializing components", e);
            }
        }

        /// <summary>
        ///          Deserializes the components from a given path.
        /// </summary>
        /// <param name="path"></param>
        public static List<Component> DeserializeComponents(String path)
        {
            // Starting at null lets the missing-file, failure and wrong-type paths all reach the
            // empty-list replacement below.
            List<Component> components = null;
            try
            {
                String filepath = Path.Combine(path, "components.xml");
                // A missing file is not treated as an error: nothing is logged and an empty list
                // is returned.
                if (File.Exists(filepath))
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<Component>));
                    XmlTextReader xmlReader = new XmlTextReader(filepath);
                    // With no resolver the reader does not fetch external DTDs or entities that
                    // the file refers to.
                    xmlReader.XmlResolver = null;
                    try
                    {
                        // The as cast gives null rather than throwing if the result is not a
                        // List<Component>.
                        components = reader.Deserialize(xmlReader) as List<Component>;
                    }
                    finally
                    {
                        // Closed in finally so the file is released even when Deserialize throws.
                        xmlReader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error deserializing components", e);
                System.Diagnostics.Trace.TraceError("Error deserializing components", e);
            }
            // Guarantees a non-null result; callers can iterate without a null check.
            if (components == null)
            {
                components = new List<Component>();
            }
            return components;
        }

        /// <summary>
        ///     Fixes the pointer to the DLLs that will be called from the .xel files.
        /// </summary>
        public static void UpdateDllPath(bool forceCleanup, String path, List<Component> components)
        {
            // Locking on the Import type object serializes all four Update methods against each
            // other, so only one Import is in use at a time across threads.
            lock (typeof(Import))
            {
                // A new Import is created per call and is never shared between calls.
                Import agentLib = new Import();
                try
                {
                    try
                    {
                        // For example, path "D:\v1" gives "D:\v1\Content", which is passed to
                        // SetDllPath as the DLL location.
                        String contentDir = Path.Combine(path, "Content");
                        ELProgramItems elProgramItems = null;
                        Services services = null;
                        // The locks are always taken in the order Import, ELProgramItems,
                        // Services, the same in all four methods, so these methods cannot deadlock
                        // one another.
                        lock (typeof(ELProgramItems))
                        {
                            elProgramItems = new ELProgramItems();
                            services = new Services();

                            lock (typeof(Services))
                            {
                                // Each component becomes one item carrying Name, Type and ProgId.
                                // An empty list sends an empty item set. A null list throws, and
                                // the catch below logs it.
                                foreach (Component component in components)
                                {
                                    ELProgramItem elProgramItem = new ELProgramItem();
                                    elProgramItem.name = component.Name;
                                    elProgramItem.whType = component.Type;
                                    elProgramItem.progId = component.ProgId;
                                    elProgramItems.items.Add(elProgramItem);
                                }
                            }
                        }
                        // This runs after the inner locks are released but still under the Import
                        // lock.
                        agentLib.SetDllPath(services, elProgramItems, contentDir);
                    }
                    catch (Exception e)
                    {
                        // The error goes to both the log4net logger and System.Diagnostics trace,
                        // and is not rethrown.
                        com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error updating DLL path for Version", e);
                        System.Diagnostics.Trace.TraceError("Error updating DLL path for Version",  e);
                    }
                }
                finally
                {
                    // This runs after success or after a logged failure; with forceCleanup the
                    // local reference is cleared before the Import lock is released.
                    if (forceCleanup)
                    {
                        // discard the native library
                        agentLib = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Updates the binary version of the given components.
        /// </summary>
        public static void UpdateBinaryVersion(bool forceCleanup, String binaryVersion, List<Component> components)
        {
            // This uses the same lock, item-building and error pattern as UpdateDllPath, but
            // without a path; only the final setter differs.
            lock (typeof(Import))
            {
                Import agentLib = new Import();
                try
                {
                    try
                    {
                        ELProgramItems elProgramItems = null;
                        Services services = null;
                        // The lock order matches the other Update methods.
                        lock (typeof(ELProgramItems))
                        {
                            elProgramItems = new ELProgramItems();
                            services = new Services();

                            lock (typeof(Services))
                            {
                                // Components map field for field as in UpdateDllPath; a null list
                                // ends in the logged catch.
                                foreach (Component component in components)
                                {
                                    ELProgramItem elProgramItem = new ELProgramItem();
                                    elProgramItem.name = component.Name;
                                    elProgramItem.whType = component.Type;
                                    elProgramItem.progId = component.ProgId;
                                    elProgramItems.items.Add(elProgramItem);
                                }
                            }
                        }
                        // The binary version string is passed through unchanged, with the same
                        // item set for every component.
                        agentLib.SetBinaryVersion(services, elProgramItems, binaryVersion);
                    }
                    catch (Exception e)
                    {
                        // Logged and traced, never rethrown, so the caller sees no failure.
                        com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error updating Binary Version for Version", e);
                        System.Diagnostics.Trace.TraceError("Error updating Binary Version for Version", e);
                    }
                }
                finally
                {
                    if (forceCleanup)
                    {
                        // discard the native library
                        agentLib = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Updates the strategy ID of the given components.
        /// </summary>
        public static void UpdateStrategyID(bool forceCleanup, String strategyID, List<Component> components)
        {
            // The Import-type lock serializes this method with the other three Update methods.
            lock (typeof(Import))
            {
                Import agentLib = new Import();
                try
                {
                    try
                    {
                        ELProgramItems elProgramItems = null;
                        Services services = null;
                        // The locks are nested in the same order as the other methods.
                        lock (typeof(ELProgramItems))
                        {
                            elProgramItems = new ELProgramItems();
                            services = new Services();

                            lock (typeof(Services))
                            {
                                // Each component yields one ELProgramItem with name, type and
                                // ProgId.
                                foreach (Component component in components)
                                {
                                    ELProgramItem elProgramItem = new ELProgramItem();
                                    elProgramItem.name = component.Name;
                                    elProgramItem.whType = component.Type;
                                    elProgramItem.progId = component.ProgId;
                                    elProgramItems.items.Add(elProgramItem);
                                }
                            }
                        }
                        // One strategy ID string is applied to the whole item set in a single
                        // call.
                        agentLib.SetStrategyID(services, elProgramItems, strategyID);
                    }
                    catch (Exception e)
                    {
                        // Failures are only logged and traced.
                        com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error updating Strategy ID for Version", e);
                        System.Diagnostics.Trace.TraceError("Error updating Strategy ID for Version", e);
                    }
                }
                finally
                {
                    if (forceCleanup)
                    {
                        // discard the native library
                        agentLib = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Updates the subscription name of the given components.
        /// </summary>
        public static void UpdateSubscriptionName(bool forceCleanup, String subscriptionName, List<Component> components)
        {
            // This method repeats the same locked pattern; only the setter and its string argument
            // change.
            lock (typeof(Import))
            {
                Import agentLib = new Import();
                try
                {
                    try
                    {
                        ELProgramItems elProgramItems = null;
                        Services services = null;
                        // The locks are taken in the same order as in the three other methods.
                        lock (typeof(ELProgramItems))
                        {
                            elProgramItems = new ELProgramItems();
                            services = new Services();

                            lock (typeof(Services))
                            {
                                // An empty component list still reaches the setter, with no items.
                                foreach (Component component in components)
                                {
                                    ELProgramItem elProgramItem = new ELProgramItem();
                                    elProgramItem.name = component.Name;
                                    elProgramItem.whType = component.Type;
                                    elProgramItem.progId = component.ProgId;
                                    elProgramItems.items.Add(elProgramItem);
                                }
                            }
                        }
                        // One subscription name is applied to all the items built above.
                        agentLib.SetSubscriptionName(services, elProgramItems, subscriptionName);
                    }
                    catch (Exception e)
                    {
                        // Logged and traced; the exception does not propagate.
                        com.quadaro.commons.Log4NetHelper.LogInstance.Error("Error updating Subscription Name for Version", e);
                        System.Diagnostics.Trace.TraceError("Error updating Subscription Name for Version", e);
                    }
                }
                finally
                {
                    // With forceCleanup, the local reference is dropped inside the Import lock.
                    if (forceCleanup)
                    {
                        // discard the native library
                        agentLib = null;
                    }
                }
            }
        }
    }
}

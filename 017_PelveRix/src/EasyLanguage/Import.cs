/*
 * Imports source files with the .ELD, .ELS or .ELA extension into the MyWork workarea, records
 * which items came in, and then writes extra properties onto those items. ImportDirect calls a
 * native export through a delegate. The native side reports progress through
 * ImportCallbackFunction, which fills the shared impResult field, so the callback only works while
 * an import has set that field. ImportELIS instead goes through a COM services object and
 * deserializes the item list it returns as XML. Callers can turn the items into ELProgramItems
 * with GetItems and pass them to the Set methods, each of which rewrites one element of every
 * item's extended-properties XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ELISOLATEDSERVICESLib;
using com.quadaro.commons;
using System.Runtime.InteropServices;

namespace PelveRix.EasyLanguage
{
    /// <summary>
    /// Holds the result of the latest import in impResult; each import call replaces it, and the
    /// native callback writes into it while the call runs.
    /// </summary>
    public class Import : Services
    {
        /// <summary>
        /// Sequential layout with Pack = 1 makes the managed fields line up byte for byte with the
        /// native item the callback points at, so the field order must not change. The two strings
        /// are marshalled as ANSI character pointers. XmlSerializer writes a list of this struct
        /// under the ArrayOfIMPEXPITEM root that ImportELIS relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IMPEXPITEM
        {
            public int Sig;
            public int WHType;
            public int Rec;
            [MarshalAs(UnmanagedType.LPStr)] public string Name;
            [MarshalAs(UnmanagedType.LPStr)] public string Property;
            public int Skip;
            public int Insert;
            public int Replace;
            public int ProgId;
            public int NeedToAddAttr;
        }

        /// <summary>
        /// Values of the executionHint the native import passes to the callback. The callback casts
        /// the int directly, so any other number becomes an unnamed value that matches none of its
        /// branches.
        /// </summary>
        public enum importExecHints
        {
            importStart = 0,
            importStep = 1,
            importFinish = 2,
            importResult = 3
        }

        /// <summary>
        /// Both outer values are derived from impexpFailed: impexpNoItems is -1, impexpFailed is 0
        /// and impexpSuccess is 1.
        /// </summary>
        public enum impexpResult
        {
            impexpNoItems = impexpFailed - 1,
            impexpFailed = 0,
            impexpSuccess = impexpFailed + 1
        }

        /// <summary>
        /// Cdecl signature the native import invokes; impItem points at a native IMPEXPITEM or is
        /// IntPtr.Zero, which the callback checks.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallBackImport(int executionHint, int position,
            [MarshalAs(UnmanagedType.LPStr)] string atTypeOrMessage, int atCount, IntPtr impItem);
        /// <summary>
        /// StdCall signature of the native export resolved by name in ImportDirect; its int result
        /// is read as a boolean, so any nonzero value means success.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int ImportELFile(int handle, [MarshalAs(UnmanagedType.U2)] ushort appId, [MarshalAs(UnmanagedType.U2)] ushort appWndId,
            [MarshalAs(UnmanagedType.LPStr)] string fromFullPath, [MarshalAs(UnmanagedType.LPStr)] string toFullPath, int Step, int doVerify,
            [MarshalAs(UnmanagedType.FunctionPtr)] CallBackImport callback);

        /// <summary>
        /// Collects what one import produced: the success flag, the last status and message from
        /// the callback, and the imported items.
        /// </summary>
        public class ImportResult
        {
            public bool Success = false;
            public importExecHints executionStatus;
            public string Message;
            public List<IMPEXPITEM> items = new List<IMPEXPITEM>();

            /// <summary>
            /// Appends the Name of every item whose WHType equals the argument to the caller's list
            /// without clearing it, and reports whether anything was added. Example: a list already
            /// holding 2 names plus 3 matching items grows to 5, so 2 != 5 returns true; with no
            /// match the counts stay equal and it returns false.
            /// </summary>
            public bool GetItems(ushort WHType, List<string> stringItems)
            {
                int count = stringItems.Count;
                foreach (IMPEXPITEM item in items)
                {
                    if (item.WHType == WHType)
                    {
                        stringItems.Add(item.Name);
                    }
                }
                return count != stringItems.Count;
            }
            /// <summary>
            /// Copies six fields of each item into a new ELProgramItems; Skip, Insert, Replace and
            /// NeedToAddAttr are not carried over.
            /// </summary>
            public ELProgramItems GetItems()
            {
                ELProgramItems retVal = new ELProgramItems();
                ELProgramItem elItem;
                foreach (IMPEXPITEM item in items)
                {
                    elItem = new ELProgramItem();
                    elItem.name = item.Name;
                    elItem.progId = item.ProgId;
                    elItem.property = item.Property;
                    elItem.rec = item.Rec;
                    elItem.sig = item.Sig;
                    elItem.whType = item.WHType;
                    retVal.items.Add(elItem);
                }
                return retVal;
            }
            /// <summary>
            /// Clears and rebuilds the item list from the given items, so the four fields
            /// ELProgramItem does not carry come back as 0.
            /// </summary>
            public void SetItems(ELProgramItems elItems)
            {
                items.Clear();
                IMPEXPITEM impItem;
                foreach (ELProgramItem elItem in elItems.items)
                {
                    impItem = new IMPEXPITEM();
                    impItem.Name = elItem.name;
                    impItem.ProgId = elItem.progId;
                    impItem.Property = elItem.property;
                    impItem.Rec = elItem.rec;
                    impItem.Sig = elItem.sig;
                    impItem.WHType = elItem.whType;
                    items.Add(impItem);
                }
            }
        }

        /// <summary>
        /// Written by ImportDirect and ImportELIS and, during the native call, by
        /// ImportCallbackFunction.
        /// </summary>
        protected ImportResult impResult;
        protected System.Collections.ArrayList currentImpExpItems;

        /// <summary>
        /// Checks the path and the extension, then runs the native import synchronously. impResult
        /// is filled by ImportCallbackFunction while importELFile runs and is returned with Success
        /// set from the native return value. Every failure surfaces as a CriticalException: a
        /// missing file, a wrong extension, or any exception from the call, which is logged first.
        /// </summary>
        public ImportResult ImportDirect(string filePath)
        {
            bool retVal = false;
            impResult = new ImportResult();

            if (File.Exists(filePath))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                if (Utils.IsValidImportFile(fi))
                {
                    // Target is the MyWork folder under the install directory with a trailing
                    // backslash, the same folder Utils.GetCurrentWorkareaDirectory returns without
                    // one.
                    string workarea = GeneralUtils.GetInstallDirectory() + @"\MyWork\";
                    Exception EX = null;
                    try
                    {
                        Trace.WriteLine
                         (
                          this.ToString()
                          );
                        StrategyAdopterMode(true);

                        // Arguments passed are a zero handle, zero application ids, Step 0 and
                        // doVerify 1. The callback delegate is handed to native code for the
                        // duration of this call.
                        ImportELFile importELFile = GetDelegate<ImportELFile>("InstallTransferEx");
                        CallBackImport importCallback = new CallBackImport(ImportCallbackFunction);
                        retVal = Convert.ToBoolean(importELFile(0, 0, 0, filePath, workarea, 0, 1, importCallback));
                    }
                    catch (Exception ex)
                    {
                        Log4NetHelper.LogInstance.Error(ex.Message, ex);
                        EX = ex;
                    }
                    finally
                    {
                        // The logged exception is rethrown from finally, wrapped with the original
                        // as inner exception, so the method either throws or returns a filled
                        // result.
                        if (EX != null)
                        {
                            throw new CriticalException("Exception while importing", EX);
                        }
                    }
                }
                else
                {
                    throw new CriticalException(fi.Name + " is not a valid file.");
                }
            }
            else
            {
                throw new CriticalException(filePath + " does not exist.");
            }

            impResult.Success = retVal;
            return impResult;
        }

        /// <summary>
        /// Same checks and result shape as ImportDirect, but the import goes through a COM services
        /// object and the items arrive as one XML string instead of through the callback, so
        /// executionStatus and Message stay unset.
        /// </summary>
        public ImportResult ImportELIS(string filePath, bool waitForPlatform)
        {
            bool retVal = false;
            impResult = new ImportResult();

            if (File.Exists(filePath))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                if (Utils.IsValidImportFile(fi))
                {
                    string workarea = GeneralUtils.GetInstallDirectory() + @"\MyWork\";
                    Exception EX = null;
                    ELServicesClass elis = null;
                    try
                    {
                        Trace.WriteLine
                         (
                          this.ToString()
                          );
                        elis = (ELServicesClass)Interop.CreateELIS();

                        // An empty ArrayOfIMPEXPITEM document, the root name XmlSerializer uses
                        // for List<IMPEXPITEM>, so the XML that comes back can be read by the
                        // serializer below.
                        string inputString = "<ArrayOfIMPEXPITEM xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'/>";
                        string retXml;
                        retVal = elis.ImportSourceCode(filePath, workarea, inputString, "IMPEXPITEM", out retXml);
                        // Items are read only when the import reports success; otherwise impResult
                        // keeps its empty list and Success ends false.
                        if (retVal)
                        {
                            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(List<IMPEXPITEM>));
                            System.IO.StringReader sr = new System.IO.StringReader(retXml);
                            impResult.items = (List<IMPEXPITEM>)ser.Deserialize(sr);
                            sr.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log4NetHelper.LogInstance.Error(ex.Message, ex);
                        EX = ex;
                    }
                    finally
                    {
                        // The COM reference is dropped before the forced collection so that the
                        // collection can reclaim the object; this runs on both success and
                        // failure.
                        elis = null;
                        GeneralUtils.CollectGarbage();
                        // The optional wait comes before any rethrow, so a failing import still
                        // waits for the platform to exit before the exception propagates.
                        if (waitForPlatform)
                        {
                            GeneralUtils.WaitForPlatformToExit();
                        }
                        if (EX != null)
                        {
                            throw new CriticalException("Exception while importing", EX);
                        }
                    }
                }
                else
                {
                    throw new CriticalException(fi.Name + " is not a valid file.");
                }
            }
            else
            {
                throw new CriticalException(filePath + " does not exist.");
            }

            impResult.Success = retVal;
            return impResult;
        }

        /// <summary>
        /// Called by native code during importELFile and needs impResult already set by an import.
        /// A zero pointer yields a default item. importStart clears earlier items; importStep
        /// rewrites Message and appends a field-by-field copy of the item; other hints only update
        /// executionStatus and Message. Example: hint 1, type Function and count 4 give the message
        /// "Importing Function : 4 " with a trailing space.
        /// </summary>
        public void ImportCallbackFunction(int executionHint, int position,
            [Out][MarshalAs(UnmanagedType.LPStr)] string atTypeOrMessage, int atCount, [Out][MarshalAs(UnmanagedType.LPStruct)] IntPtr impItemTemp)
        {
            IMPEXPITEM impItem = new IMPEXPITEM();
            if (impItemTemp != IntPtr.Zero)
                impItem = (IMPEXPITEM)Marshal.PtrToStructure(impItemTemp, typeof(IMPEXPITEM));

            impResult.executionStatus = (importExecHints)executionHint;
            impResult.Message = atTypeOrMessage;
            if (impResult.executionStatus == importExecHints.importStart)
            {
                impResult.items.Clear();
            }
            if (impResult.executionStatus == importExecHints.importStep)
            {
                impResult.Message = String.Format("Importing {0:s} : {1:d} ", atTypeOrMessage, atCount);
            }
            if (impResult.executionStatus == importExecHints.importStep)
            {
                IMPEXPITEM item = new IMPEXPITEM();
                item.Name = impItem.Name;
                item.Insert = impItem.Insert;
                item.NeedToAddAttr = impItem.NeedToAddAttr;
                item.ProgId = impItem.ProgId;
                item.Property = impItem.Property;
                item.Rec = impItem.Rec;
                item.Replace = impItem.Replace;
                item.Sig = impItem.Sig;
                item.Skip = impItem.Skip;
                item.WHType = impItem.WHType;
                impResult.items.Add(item);
            }
        }

        /// <summary>
        /// For each item, loads its extended properties, ensures a DLL_PATH child with TYPE STRING
        /// under the root, sets it to elDir plus a backslash (C:\Strategies becomes
        /// C:\Strategies\), and writes the root back. Items whose properties come back null are
        /// skipped, and an empty string starts from an empty TSATMDExt root. The first exception
        /// stops the loop, leaving earlier items already written, and is logged and wrapped in a
        /// CriticalException.
        /// </summary>
        public void SetDllPath(Services elServices, ELProgramItems elItems, string elDir)
        {
            try
            {
                string atmdXml;
                System.Xml.XmlDocument atmdDoc;
                System.Xml.XmlElement atmdNode;
                System.Xml.XmlAttribute atmdAttr;
                foreach (ELProgramItem elItem in elItems.items)
                {
                    atmdXml = null;
                    elServices.GetExtendedPropertiesELIS(elItem.whType, elItem.progId, out atmdXml);
                    if (atmdXml != null)
                    {
                        if (atmdXml == "")
                        {
                            atmdXml = "<TSATMDExt/>";
                        }
                        atmdDoc = new System.Xml.XmlDocument();
                        // A null resolver keeps LoadXml from fetching any external DTD or entity
                        // the stored XML might reference.
                        atmdDoc.XmlResolver = null;
                        atmdDoc.LoadXml(atmdXml);
                        // The path is absolute, so a stored root not named TSATMDExt finds
                        // nothing, and the new element is appended under whatever root is there.
                        atmdNode = (System.Xml.XmlElement)atmdDoc.DocumentElement.SelectSingleNode("/TSATMDExt/DLL_PATH");
                        if (atmdNode == null)
                        {
                            atmdNode = atmdDoc.CreateElement("DLL_PATH");
                            atmdDoc.DocumentElement.AppendChild(atmdNode);
                            atmdAttr = atmdDoc.CreateAttribute("TYPE");
                            atmdAttr.InnerText = "STRING";
                            atmdNode.Attributes.Append(atmdAttr);
                        }
                        atmdNode.InnerText = elDir + @"\";
                        atmdXml = atmdDoc.DocumentElement.OuterXml;
                        elServices.SetExtendedPropertiesELIS(elItem.whType, elItem.progId, atmdXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                throw new CriticalException("Error settings the DLL path for the imported analysis techniques", ex);
            }
        }

        /// <summary>
        /// Same read, modify and write as SetDllPath, for a BINARY_VERSION element that holds
        /// binaryVersion as given, with no trailing backslash.
        /// </summary>
        public void SetBinaryVersion(Services elServices, ELProgramItems elItems, string binaryVersion)
        {
            try
            {
                string atmdXml;
                System.Xml.XmlDocument atmdDoc;
                System.Xml.XmlElement atmdNode;
                System.Xml.XmlAttribute atmdAttr;
                foreach (ELProgramItem elItem in elItems.items)
                {
                    atmdXml = null;
                    elServices.GetExtendedPropertiesELIS(elItem.whType, elItem.progId, out atmdXml);
                    if (atmdXml != null)
                    {
                        if (atmdXml == "")
                        {
                            atmdXml = "<TSATMDExt/>";
                        }
                        atmdDoc = new System.Xml.XmlDocument();
                        atmdDoc.XmlResolver = null;
                        atmdDoc.LoadXml(atmdXml);
                        atmdNode = (System.Xml.XmlElement)atmdDoc.DocumentElement.SelectSingleNode("/TSATMDExt/BINARY_VERSION");
                        if (atmdNode == null)
                        {
                            atmdNode = atmdDoc.CreateElement("BINARY_VERSION");
                            atmdDoc.DocumentElement.AppendChild(atmdNode);
                            atmdAttr = atmdDoc.CreateAttribute("TYPE");
                            atmdAttr.InnerText = "STRING";
                            atmdNode.Attributes.Append(atmdAttr);
                        }
                        atmdNode.InnerText = binaryVersion;
                        atmdXml = atmdDoc.DocumentElement.OuterXml;
                        elServices.SetExtendedPropertiesELIS(elItem.whType, elItem.progId, atmdXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                throw new CriticalException("Error settings the Binary Version for the imported analysis techniques", ex);
            }
        }

        /// <summary>
        /// Same pattern as SetDllPath for a SUBSCRIPTION_NAME element holding subscriptionName
        /// unchanged; an exception partway leaves earlier items updated.
        /// </summary>
        public void SetSubscriptionName(Services elServices, ELProgramItems elItems, string subscriptionName)
        {
            try
            {
                string atmdXml;
                System.Xml.XmlDocument atmdDoc;
                System.Xml.XmlElement atmdNode;
                System.Xml.XmlAttribute atmdAttr;
                foreach (ELProgramItem elItem in elItems.items)
                {
                    atmdXml = null;
                    elServices.GetExtendedPropertiesELIS(elItem.whType, elItem.progId, out atmdXml);
                    if (atmdXml != null)
                    {
                        if (atmdXml == "")
                        {
                            atmdXml = "<TSATMDExt/>";
                        }
                        atmdDoc = new System.Xml.XmlDocument();
                        atmdDoc.XmlResolver = null;
                        atmdDoc.LoadXml(atmdXml);
                        atmdNode = (System.Xml.XmlElement)atmdDoc.DocumentElement.SelectSingleNode("/TSATMDExt/SUBSCRIPTION_NAME");
                        if (atmdNode == null)
                        {
                            atmdNode = atmdDoc.CreateElement("SUBSCRIPTION_NAME");
                            atmdDoc.DocumentElement.AppendChild(atmdNode);
                            atmdAttr = atmdDoc.CreateAttribute("TYPE");
                            atmdAttr.InnerText = "STRING";
                            atmdNode.Attributes.Append(atmdAttr);
                        }
                        atmdNode.InnerText = subscriptionName;
                        atmdXml = atmdDoc.DocumentElement.OuterXml;
                        elServices.SetExtendedPropertiesELIS(elItem.whType, elItem.progId, atmdXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                throw new CriticalException("Error setting the Subscription Name for the imported analysis techniques", ex);
            }
        }

        /// <summary>
        /// Same pattern as SetDllPath for a STRATEGY_ID element holding strategyID unchanged; an
        /// exception partway leaves earlier items updated.
        /// </summary>
        public void SetStrategyID(Services elServices, ELProgramItems elItems, string strategyID)
        {
            try
            {
                string atmdXml;
                System.Xml.XmlDocument atmdDoc;
                System.Xml.XmlElement atmdNode;
                System.Xml.XmlAttribute atmdAttr;
                foreach (ELProgramItem elItem in elItems.items)
                {
                    atmdXml = null;
                    elServices.GetExtendedPropertiesELIS(elItem.whType, elItem.progId, out atmdXml);
                    if (atmdXml != null)
                    {
                        if (atmdXml == "")
                        {
                            atmdXml = "<TSATMDExt/>";
                        }
                        atmdDoc = new System.Xml.XmlDocument();
                        atmdDoc.XmlResolver = null;
                        atmdDoc.LoadXml(atmdXml);
                        atmdNode = (System.Xml.XmlElement)atmdDoc.DocumentElement.SelectSingleNode("/TSATMDExt/STRATEGY_ID");
                        if (atmdNode == null)
                        {
                            atmdNode = atmdDoc.CreateElement("STRATEGY_ID");
                            atmdDoc.DocumentElement.AppendChild(atmdNode);
                            atmdAttr = atmdDoc.CreateAttribute("TYPE");
                            atmdAttr.InnerText = "STRING";
                            atmdNode.Attributes.Append(atmdAttr);
                        }
                        atmdNode.InnerText = strategyID;
                        atmdXml = atmdDoc.DocumentElement.OuterXml;
                        elServices.SetExtendedPropertiesELIS(elItem.whType, elItem.progId, atmdXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error(ex.Message, ex);
                throw new CriticalException("Error settings the Strategy ID for the imported analysis techniques", ex);
            }
        }
    }
}

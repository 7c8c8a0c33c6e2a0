/*
 * Reaches EasyLanguage services in two ways: through exports of the native library loaded by the
 * inherited Interop members, and through the ELServicesClass COM object in the methods ending in
 * ELIS. Each public operation logs any exception and then throws a new one carrying its message,
 * so callers get either a result or an exception. Program types are packed into ushort WH codes,
 * mapped to automation interface names, and used by ELProgramItems to filter program lists. A
 * verify-all run resets the static VerifyAllResult, native code reports progress through
 * VerifyAllCallbackFunction, and Show then traces the totals and items collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using PelveRix.EasyLanguage;
using ELISOLATEDSERVICESLib;
using com.quadaro.commons;

namespace PelveRix
{
    public class Services : Interop
    {
        /// <summary>
        /// Each WH code packs a type byte and a subtype byte with BitConverter, so the value
        /// follows machine byte order; on a little-endian machine WH_SYSTEM is {0, 2}, giving 0 +
        /// 2*256 = 512, and WH_FUNCTION is {1, 0}, giving 1. The constants declared below can be
        /// used here because const values are substituted at compile time.
        /// </summary>
        public static ushort WH_SIGNAL = BitConverter.ToUInt16(new byte[] { SIGTYPE, POWERSIGNAL }, 0);
        public static ushort WH_SYSTEM = BitConverter.ToUInt16(new byte[] { SIGTYPE, POWERSYSTEM }, 0);
        public static ushort WH_FUNCTION = BitConverter.ToUInt16(new byte[] { FUNCTYPE, POWERFUNCTION }, 0);
        public static ushort WH_INDICATOR = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERINDICATOR }, 0);
        public static ushort WH_PAINTBAR = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERPAINTBAR }, 0);
        public static ushort WH_SHOWME = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERSHOWME }, 0);
        public static ushort WH_EXPERT = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWEREXPERT }, 0);
        public static ushort WH_EXPRULE = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERDATECALC }, 0);
        public static ushort WH_VOLATILITY = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERVOLATILITY }, 0);
        public static ushort WH_PRICING = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERPRICING }, 0);
        public static ushort WH_SMARTBIDASK = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERSMARTBIDASK }, 0);
        public static ushort WH_POSSEARCH = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERPOSSEARCH }, 0);
        public static ushort WH_PROBABILITY = BitConverter.ToUInt16(new byte[] { STUDYTYPE, POWERPROBABILITY }, 0);
        public static ushort WH_ACTIVITYBAR = BitConverter.ToUInt16(new byte[] { ACTIVITYTYPE, POWERACTIVITYBAR }, 0);
        public static ushort WH_BIFUNC = BitConverter.ToUInt16(new byte[] { STDFUNCTYPE, POWERFUNCTION }, 0);

        /// <summary>
        /// Subtype bytes, placed second in each WH code. Several are 0, so for those codes the type
        /// byte alone tells them apart, for example WH_INDICATOR {2, 0} = 2 against WH_ACTIVITYBAR
        /// {3, 0} = 3 on little-endian.
        /// </summary>
        public const byte POWERSIGNAL = 0;
        public const byte POWERSYSTEM = 2;
        public const byte POWERINDICATOR = 0;
        public const byte POWERPAINTBAR = 4;
        public const byte POWERSHOWME = 5;
        public const byte POWEREXPERT = 6;
        public const byte POWERDATECALC = 8;
        public const byte POWERVOLATILITY = 10;
        public const byte POWERPRICING = 12;
        public const byte POWERSMARTBIDASK = 14;
        public const byte POWERPOSSEARCH = 16;
        public const byte POWERPROBABILITY = 18;
        public const byte POWERACTIVITYBAR = 0;
        public const byte POWERFUNCTION = 0;

        /// <summary>
        /// Type bytes, placed first in each WH code.
        /// </summary>
        public const byte SIGTYPE = 0;
        public const byte FUNCTYPE = 1;
        public const byte STUDYTYPE = 2;
        public const byte ACTIVITYTYPE = 3;
        public const byte STDFUNCTYPE = 4;

        #region Delegates

        /// <summary>
        /// Called by native code during verify-all with progress counts and the current item's type
        /// and name; it is Cdecl while VerifyAllWorkarea, which receives it, is StdCall, and each
        /// must match the native side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallBackVerifyAll(int current, int total, [MarshalAs(UnmanagedType.LPStr)] string atType,
            [MarshalAs(UnmanagedType.LPStr)] string atName, IntPtr voidParam);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        protected delegate int VerifyAllWorkarea([MarshalAs(UnmanagedType.FunctionPtr)] CallBackVerifyAll callback,
            IntPtr refInfo, [MarshalAs(UnmanagedType.LPStr)] string previousVersion,
            [MarshalAs(UnmanagedType.LPStr)] string currentVersion);

        /// <summary>
        /// The caller allocates the StringBuilder and passes its capacity as Size so the native
        /// side can fill it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        protected delegate int ELExAPI_GetExtendedProperties(int WHType, int ProgId, StringBuilder ExtendedPropertiesXml, int Size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        protected delegate int ELExAPI_SetExtendedProperties(int WHType, int ProgId, [MarshalAs(UnmanagedType.LPStr)] string ExtendedPropertiesXml);

        /// <summary>
        /// The items XML goes in as a StringBuilder with its capacity passed as bufferSize, while
        /// the XPath list and the two IDs are passed as ANSI strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        protected delegate int ELExAPI_SynchronizeStrategyNetwork(StringBuilder itemsListXml,
            [MarshalAs(UnmanagedType.LPStr)] string XPathList, [MarshalAs(UnmanagedType.LPStr)] string WTypeID, [MarshalAs(UnmanagedType.LPStr)] string NameID, int bufferSize);

        #endregion

        #region Automation

        public static class Automation
        {
            public const string atInditcatorType = "IATIndicatorProperties";
            public const string atShowMeType = "IATShowMeProperties";
            public const string atPaintBarType = "IATPaintBarProperties";
            public const string atActivityBarType = "IATActivityBarProperties";
            public const string atProbabilityMapType = "IATProbabilityMapProperties";
            public const string atStrategyType = "IATStrategyProperties";
            public const string atFunctionType = "IATFunctionProperties";
            public const string atBidAskModelType = "IATBidAskModelProperties";
            public const string atPricingModelType = "IATPricingModelProperties";
            public const string atSearchStrategyType = "IATSearchStrategyProperties";
            public const string atVolatilityModelType = "IATVolatilityModelProperties";



            /// <summary>
            /// Tests the code against each WH value in turn. Signal and system both map to the
            /// strategy type, plain and built-in functions both map to the function type, and any
            /// other code throws CriticalException rather than returning null.
            /// </summary>
            public static string WHToAutomationType(ushort whType)
            {
                string atType = null;

                if (whType == WH_SIGNAL || whType == WH_SYSTEM)
                {
                    atType = atStrategyType;
                }
                else if (whType == WH_INDICATOR)
                {
                    atType = atInditcatorType;
                }
                else if (whType == WH_PAINTBAR)
                {
                    atType = atPaintBarType;
                }
                else if (whType == WH_SHOWME)
                {
                    atType = atShowMeType;
                }
                else if (whType == WH_ACTIVITYBAR)
                {
                    atType = atActivityBarType;
                }
                else if (whType == WH_PROBABILITY)
                {
                    atType = atProbabilityMapType;
                }
                else if (whType == WH_VOLATILITY)
                {
                    atType = atVolatilityModelType;
                }
                else if (whType == WH_SMARTBIDASK)
                {
                    atType = atBidAskModelType;
                }
                else if (whType == WH_PRICING)
                {
                    atType = atPricingModelType;
                }
                else if (whType == WH_POSSEARCH)
                {
                    atType = atSearchStrategyType;
                }
                else if ((whType == WH_FUNCTION) || (whType == WH_BIFUNC))
                {
                    atType = atFunctionType;
                }
                else
                {
                    throw new CriticalException("The WH type specified is not supported");
                }

                return atType;
            }

        }

        public class ELProgramSimple
        {
            /// <summary>
            /// Stored as int while the lookup methods take a ushort; the ushort widens for the
            /// comparison, so only stored codes in 0 to 65535 can ever match.
            /// </summary>
            public int whType = 0;
            public String name;
        }

        public class ELProgramItem : ELProgramSimple
        {
            public int sig;
            public int rec;
            public String property;
            public int progId;
        }

        public class ELProgramItems
        {
            public List<ELProgramItem> items = new List<ELProgramItem>();

            /// <summary>
            /// Appends the names of matching items to the caller's list without clearing it and
            /// returns true only if at least one was added; a list of 3 names that gains 2 returns
            /// true, one that gains none returns false. A null list throws on its Count.
            /// </summary>
            public bool GetItems(ushort whType, List<string> stringItems)
            {
                int count = stringItems.Count;
                foreach (ELProgramItem item in items)
                {
                    if (item.whType == whType)
                    {
                        stringItems.Add(item.name);
                    }
                }

                return (count != stringItems.Count);
            }

            /// <summary>
            /// Same filter, but adds the item objects themselves, so the caller's list and items
            /// then refer to the same objects.
            /// </summary>
            public bool GetItems(ushort whType, List<ELProgramSimple> elSubSetItems)
            {
                int count = elSubSetItems.Count;
                foreach (ELProgramItem item in items)
                {
                    if (item.whType == whType)
                    {
                        elSubSetItems.Add(item);
                    }
                }

                return (count != elSubSetItems.Count);
            }
        }

        public static class VerifyAllResult
        {
            /// <summary>
            /// Static, so one set of results is shared by every Services instance and every run;
            /// Reset must come before each run or earlier entries and totals remain.
            /// </summary>
            public static ArrayList itemsVerified = new ArrayList();
            public static int atTotal;
            public static int atTotalVerified;
            public static void Reset()
            {
                atTotal = 0;
                atTotalVerified = 0;
                itemsVerified.Clear();
            }

            public static void Show()
            {
                Trace.TraceInformation("Displaying Verify All results");
                Trace.TraceInformation("");
                Trace.TraceInformation("Total Analysis Techniques: {0}", atTotal);
                Trace.TraceInformation("Total Analysis Techniques Verified: {0}", atTotalVerified);
                Trace.TraceInformation("");

                Trace.TraceInformation("List of Verified Techniques");
                Trace.TraceInformation("");
                // Each element is cast to VerifyAllItem, which holds because
                // VerifyAllCallbackFunction is the only code shown that adds to this list.
                foreach (VerifyAllItem item in itemsVerified)
                {
                    Trace.TraceInformation("Name: {0}  Type: {1}", item.atName, item.atType);
                }
                Trace.TraceInformation("");
                Trace.TraceInformation("End of Displaying Verify All results");
            }

        }

        public class VerifyAllItem
        {
            public string atName;
            public string atType;

            public VerifyAllItem(string name, string type)
            {
                atName = name;
                atType = type;
            }
        }

        #endregion

        /// <summary>
        /// Runs the native verify-all with VerifyAllCallbackFunction feeding VerifyAllResult. The
        /// export is resolved from the inherited library handle, so Init must have run first. It
        /// returns true whenever it returns; any failure is logged and thrown again as
        /// CriticalException carrying only the original message.
        /// </summary>
        public bool VerifyAll()
        {
            bool success = false;
            Exception workException = null;
            try
            {
                Trace.WriteLine(this.ToString());

                VerifyAllWorkarea verifyAllFunc = GetDelegate<VerifyAllWorkarea>("InstallVerifyAllEx");
                // Adopter mode is switched off and the results cleared before the native call,
                // because the callback fills VerifyAllResult during that call.
                StrategyAdopterMode(false);
                VerifyAllResult.Reset();
                CallBackVerifyAll verifyAllCallback = new CallBackVerifyAll(VerifyAllCallbackFunction);
                // The active configuration is passed as the current version; the native function's
                // return value is not inspected.
                verifyAllFunc(verifyAllCallback, IntPtr.Zero, "", GeneralUtils.GetActiveConfiguration());
                success = true;
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new CriticalException(workException.Message);
                }
            }
            return success;
        }

        /// <summary>
        /// COM-based verify-all that needs no library handle and passes the extended EL version
        /// string. Unlike VerifyAll, a failure is thrown as CriticalException with the original
        /// exception as its inner exception.
        /// </summary>
        public bool VerifyAllELIS()
        {
            bool success = false;
            Exception workException = null;
            try
            {
                Trace.WriteLine(this.ToString());

                ELISOLATEDSERVICESLib.ELServicesClass els = new ELISOLATEDSERVICESLib.ELServicesClass();
                els.VerifyAll(GetELVersionEx());
                // The local reference is dropped before CollectGarbage so that this method no
                // longer keeps the COM object reachable; only then does it wait for the platform
                // to exit.
                els = null;
                GeneralUtils.CollectGarbage();

                GeneralUtils.WaitForPlatformToExit();

                success = true;
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new CriticalException("Exception while verifiying all", workException);
                }
            }
            return success;
        }

        /// <summary>
        /// Reads the extended properties XML for a WH type and program id into a 10240-character
        /// buffer and returns the native return code. The out parameter is assigned only after the
        /// call succeeds; a failure is logged and thrown as a plain Exception with the same
        /// message.
        /// </summary>
        public int GetExtendedProperties(int WHType, int ProgId, out string ExtendedPropertiesXml)
        {
            int retValue = 0;
            Exception workException = null;
            int bufferSize = 10240;
            StringBuilder extPropXml = new StringBuilder(bufferSize);

            try
            {
                // Resolved through the inherited library handle, so Init must have run before this
                // call.
                ELExAPI_GetExtendedProperties elExAPI_GetExtendedProperties = GetDelegate<ELExAPI_GetExtendedProperties>("75");
                retValue = elExAPI_GetExtendedProperties(WHType, ProgId, extPropXml, bufferSize);
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new Exception(workException.Message);
                }
            }
            ExtendedPropertiesXml = extPropXml.ToString();
            return retValue;
        }

        /// <summary>
        /// Writes the XML for the given WH type and program id through the native export and
        /// returns its code unchanged; it also needs Init to have run.
        /// </summary>
        public int SetExtendedProperties(int WHType, int ProgId, string ExtendedPropertiesXml)
        {
            int retValue = 0;
            Exception workException = null;
            try
            {
                ELExAPI_SetExtendedProperties elExAPI_SetExtendedProperties = GetDelegate<ELExAPI_SetExtendedProperties>("76");
                retValue = elExAPI_SetExtendedProperties(WHType, ProgId, ExtendedPropertiesXml);
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new Exception(workException.Message);
                }
            }

            return retValue;
        }

        /// <summary>
        /// COM variant whose return value is the length of the XML string obtained, not a status
        /// code; XML of 120 characters returns 120.
        /// </summary>
        public int GetExtendedPropertiesELIS(int WHType, int ProgId, out string ExtendedPropertiesXml)
        {
            int retValue = 0;
            string extendedPropertiesXml = null;
            Exception workException = null;
            try
            {
                ELServicesClass elServices = new ELServicesClass();
                extendedPropertiesXml = elServices.get_ExtendedProperties(WHType, ProgId);
                elServices = null;
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new Exception(workException.Message);
                }
            }
            ExtendedPropertiesXml = extendedPropertiesXml;
            retValue = ExtendedPropertiesXml.Length;

            return retValue;
        }

        /// <summary>
        /// Returns 0 whenever it returns, because failures are reported only by the thrown
        /// exception.
        /// </summary>
        public int SetExtendedPropertiesELIS(int WHType, int ProgId, string ExtendedPropertiesXml)
        {
            int retValue = 0;
            Exception workException = null;
            try
            {
                ELServicesClass elServices = new ELServicesClass();
                elServices.set_ExtendedProperties(WHType, ProgId, ExtendedPropertiesXml);
                elServices = null;

            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                if (workException != null)
                {
                    throw new Exception(workException.Message);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Locking on the ELServicesClass type object makes all callers of this method in the
        /// process take turns. The native return code comes back as the result and the
        /// missing-items XML through the out parameter, which is assigned only when no exception
        /// occurred.
        /// </summary>
        public  int SynchronizeStrategyNetworkItemsELIS(string itemsListXml, out string missingItemsListXml, string XPathList,
              string WTypeID, string NameID, bool expireAll)
        {
            // WTypeID = WType ID
            // NameID = Name ID
            // XPathList is semicolon delimited and pipe delimited
            //XPath1;XPath2|XPath2A|XPath2B;XPath3|XPath3A;XPath4...etc

            lock (typeof(ELServicesClass))
            {
                int retValue = 0;
                string missingItemsListXmlLocal = null;
                // With expireAll set, the literal ExpireAll replaces whatever XPath list the
                // caller passed.
                if (expireAll)
                {
                    // expire everything in the retrieval string
                    XPathList = "ExpireAll";
                }

                Exception workException = null;
                ELServicesClass elServices = null;
                try
                {
                    elServices = new ELServicesClass();
                    retValue = elServices.SynchronizeStrategyNetwork(itemsListXml,
                        out missingItemsListXmlLocal, XPathList, WTypeID, NameID);
                }
                catch (Exception err)
                {
                    Log4NetHelper.LogInstance.Error(err.Message, err);
                    workException = err;
                }
                finally
                {
                    // The reference is cleared in finally so it is dropped on both the success and
                    // the failure path, before any exception is thrown.
                    elServices = null;
                    if (workException != null)
                    {
                        throw new Exception(workException.Message);
                    }
                }

                missingItemsListXml = missingItemsListXmlLocal;
                return retValue;
            }
        }

        /// <summary>
        /// Copies the caller's XML into a builder with a 10240-character capacity, then brackets
        /// Init and Uninit; Free runs in finally, so the directory is restored and the handle
        /// released even when Init throws. The builder's text is copied back into itemsListXml at
        /// the end.
        /// </summary>
        public int SynchronizeStrategyNetworkItems(ref string itemsListXml, string XPathList,
              string WTypeID, string NameID)
        {
            // WTypeID = WType ID
            // NameID = Name ID
            // XPathList = will be a string in the form as follows
            //XPath1;XPath2|XPath2A|XPath2B;XPath3|XPath3A;XPath4...etc

            int retValue = 0;
            Exception workException = null;
            int bufferSize = 10240;
            StringBuilder itemsListXmlLocal = new StringBuilder(bufferSize);
            itemsListXmlLocal.AppendFormat("{0}", itemsListXml);

            try
            {
                Init();
                Uninit();
            }
            catch (Exception err)
            {
                Log4NetHelper.LogInstance.Error(err.Message, err);
                workException = err;
            }
            finally
            {
                Free();
                if (workException != null)
                {
                    throw new Exception(workException.Message);
                }
            }
            itemsListXml = itemsListXmlLocal.ToString();
            return retValue;
        }

        /// <summary>
        /// A current value of -1 leaves the verified count as it was, while total is overwritten on
        /// every call, so the last report wins. An item is recorded only when both strings are
        /// non-null: calls (1, 10, type, name) and then (-1, 10, null, null) leave atTotalVerified
        /// at 1, atTotal at 10 and one item.
        /// </summary>
        public void VerifyAllCallbackFunction(int current, int total,
           [Out, MarshalAs(UnmanagedType.LPStr)] string atType,
           [Out, MarshalAs(UnmanagedType.LPStr)] string atName, [Out] IntPtr voidParam)
        {
            if (current != -1)
            {
                VerifyAllResult.atTotalVerified = current;
            }
            VerifyAllResult.atTotal = total;
            if ((atType != null) && (atName != null))
            {
                // The constructor takes name before type, the reverse of the callback's parameter
                // order.
                VerifyAllResult.itemsVerified.Add(new VerifyAllItem(atName, atType));
            }
        }
    }
}

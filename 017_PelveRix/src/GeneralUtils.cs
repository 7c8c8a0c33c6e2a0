using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using TSINSTALLCOMMONLib;
using System.Xml;
using System.Xml.Schema;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using System.Windows.Forms;
using System.Diagnostics;
using com.quadaro.commons;

namespace PelveRix
{
	public static class GeneralUtils
	{
		private static string drive = "C:\\";
 private static string commonFilesPath = @"Common Files\QuadaRo Technologies\QuadaRo\";
 private static string configFileName = "tsconfig.ini";
 private static string currentConfigurationKeyName = "CurrentConfiguration";
 private static string applicationDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

 private static string registryRootKey = @"QuadaRo Technologies\QuadaRo\Versions\";
 private static string registryRootKeyValue = null;

 private static string installDirectoryName = "RootDirectory";

 private static string registryKeyCommonPlatform = @"QuadaRo Technologies\QuadaRo\Common\Platform\";
 private static string registryKeyCommonPlatformValue = null;
 
 private static TraceListener listener = null;
 public enum InstallResult
  {
   Success,
   WasActive,
   Activated,
   UserCancelled,
   Failed,
   OtherConfigRunning
  };

 [DllImport("ole32.dll")]
 public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out System.Runtime.InteropServices.ComTypes.IStream ppstm);

 public static TraceListener Listener {
  get {
   return listener;
  }
  // Each assignment adds another listener to the global Trace collection and never removes the
  // previous one. Setting this twice means messages are written to both listeners.
  set {
   listener = value;
   Trace.Listeners.Add(Listener);
  }
 }

 public static void Wait(int seconds)
 {
  StringBuilder sb = new StringBuilder();
  sb.Append("Waiting for ");
  sb.Append(seconds.ToString());
  sb.Append(" seconds...");
  Trace.TraceInformation(sb.ToString(), "Program.Wait");
  System.Threading.Thread.Sleep(seconds * 1000);
 }

 public static string GetActiveConfiguration()
 {
  // Path.Combine drops the drive when the ProgramFiles path is already rooted, so the drive set by
  // SetDrive only takes effect if that folder path is relative.
  string configFilePath = Path.Combine(drive, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
  configFilePath = Path.Combine(configFilePath, commonFilesPath);
  configFilePath = Path.Combine(configFilePath, configFileName);
  string strCurConfig = RetrieveKeyValue(configFilePath, currentConfigurationKeyName);
  // Any configuration string holding "9.00" or "8.08" is collapsed to the base form, so every
  // build of that version maps to the same registry subkey. If both tests matched, the later one
  // would decide.
  if (strCurConfig.Contains("9.00"))
      strCurConfig = "9.00.00";
  if (strCurConfig.Contains("8.08"))
      strCurConfig = "8.08.00";
  return strCurConfig;
 }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void TSGetFullProductVersionDelegate(StringBuilder productVersion, int size);

    public static void TSGetFullProductVersion(out StringBuilder productVersion, int size)
    {
        TSGetFullProductVersionDelegate tsGetFullVersionProd = null;
        IntPtr hDll = IntPtr.Zero;
        productVersion = new StringBuilder(size);

        string dllFileName = Path.Combine(GetInstallDirectory(), @"Program");
        dllFileName = Path.Combine(dllFileName, "orshr20.dll");

        // The library is loaded from the active install's Program folder and freed again after
        // this single call. The delegate must not be kept beyond FreeLibrary.
        hDll = NativeMethods.LoadLibrary(dllFileName);

        // Function name mangling - the export needs the initial "_"
        tsGetFullVersionProd = (TSGetFullProductVersionDelegate)NativeMethods.GetFunctionDelegate(hDll, "_TSGetFullProductVersion@8",
                                                     typeof(TSGetFullProductVersionDelegate));

        // If the export is not found, the buffer is left empty and the method returns without
        // error.
        if (tsGetFullVersionProd != null)
            tsGetFullVersionProd(productVersion, size);

        NativeMethods.FreeLibrary(hDll);
    }

    public static string GetActiveConfigurationFull()
    {
        string strFullVersionProduct = null;

        string curPath = Environment.CurrentDirectory;
  
        try
        {
            // The working directory is switched to the Program folder so the native library can
            // resolve its dependent DLLs from there. The finally block restores it even when the
            // call throws.
            Environment.CurrentDirectory = GetInstallDirectory() + "\\Program\\";

            StringBuilder productVersion;
            TSGetFullProductVersion(out productVersion, 256);
            strFullVersionProduct = productVersion.ToString();
        }
        catch (Exception e)
        {
            Log4NetHelper.LogInstance.Error(e.Message,e);
            MessageBox.Show(e.Message);
            // On failure the caller receives an empty string, never null, after the error has been
            // shown to the user.
            strFullVersionProduct = "";
        }
        finally
        {
            Environment.CurrentDirectory = curPath;
        }
       
        return strFullVersionProduct;
    }

 public static string[] GetInstalledConfigurations()
 {
   RegistryKey rkLocalMachine = Registry.LocalMachine;
   RegistryKey versionRegKey = rkLocalMachine.OpenSubKey(GetRegistryRootKey());
   // No versions key means no configuration is installed.
   if (versionRegKey == null)
       return new string[0];
   return versionRegKey.GetSubKeyNames();
 }

 public static InstallResult SetActiveConfiguration(string Configuration)
 {
  ETSInstallResult cliResult;
  try {
   SideBySideInstaller sbInstaller = new SideBySideInstaller();
   // Any exception is mapped to TSINSTALLRESULT_UNAVAILABLE. The return is a plain numeric cast,
   // so the InstallResult members must stay in the same order as ETSInstallResult.
   cliResult = sbInstaller.EnsureConfigurationIsActive(Configuration, false); // false means do not try the install if
   // the desired configuration is not installed.
  } catch(Exception e) {
      Log4NetHelper.LogInstance.Error(e.Message,e);
   cliResult = ETSInstallResult.TSINSTALLRESULT_UNAVAILABLE;
  }
  return (InstallResult)cliResult;
 }

 public static string GetInstallDirectory()
 {
  string rootDir = "";
  char[] chars = { '\\' };
  RegistryKey rkLocalMachine = Registry.LocalMachine;
  String keyname = GetRegistryRootKey() + GeneralUtils.GetActiveConfiguration();
  RegistryKey versionRegKey = rkLocalMachine.OpenSubKey(keyname);
  if(versionRegKey!=null) {
      string setting = (string)versionRegKey.GetValue(installDirectoryName);
   if (setting!=null)
       rootDir = setting.TrimEnd(chars);
  }
  // The key is looked up under HKLM for the active configuration, and the trailing backslashes are
  // trimmed so callers can append "\\Program". A missing key or an empty value always throws
  // CriticalException rather than returning an empty path.
  if (rootDir == null || rootDir.Length == 0)
      throw new CriticalException("Cannot locate install directory.");
  return rootDir;
 }

 public static void SetDrive(string activeDrive)
 {
  drive = activeDrive;
 }

 public static void SetCommonFilesPath(string commonPath)
 {
  commonFilesPath = commonPath;
 }

 public static void SetConfigFileName(string configFile)
 {
  configFileName = configFile;
 }

 public static void SetCurrentConfigurationKeyName(string keyName)
 {
  currentConfigurationKeyName = keyName;
 }

 public static void SetRegistryRootKey(string rootKey)
 {
  registryRootKey = rootKey;
  registryRootKeyValue = null;
 }

 public static void SetRegistryCommonPlatformKey(string rootKey)
 {
  registryKeyCommonPlatform = rootKey;
  registryKeyCommonPlatformValue = null;
 }

 public static string GetRegistryRootKey()
 {
  // The resolved key is cached after the first call. SetRegistryRootKey clears the cache so that
  // the next call resolves the new root again.
  if (registryRootKeyValue == null)
      registryRootKeyValue = GetAppropriateKey3264(registryRootKey);
  return registryRootKeyValue;
 }

 public static string GetRegistryCommonPlatformKey()
 {
  // This is cached the same way as the root key and is cleared by SetRegistryCommonPlatformKey.
  if (registryKeyCommonPlatformValue == null)
      registryKeyCommonPlatformValue = GetAppropriateKey3264(registryKeyCommonPlatform);
  return registryKeyCommonPlatformValue;
 }

 private static string GetAppropriateKey3264(string key)
 {

  // The plain Software path is kept unless opening it throws. In that case the Wow6432Node view is
  // used instead. OpenSubKey returns null, not an exception, for a key that does not exist, so a
  // missing key keeps the plain path.
  string regKey = "Software\\" + key;
  try
  {
      RegistryKey rkLocalMachine = Registry.LocalMachine;
      rkLocalMachine.OpenSubKey(regKey);
  }
  catch (Exception ex)
  {
      Log4NetHelper.LogInstance.Error(ex.Message,ex);
      regKey = "Software\\Wow6432Node\\" + key;
  }
  return regKey;

 }

  public static void SetInstallDirectoryName(string name)
 {
  installDirectoryName=name;
 }

 /// <summary>
		/// Retrieves value for the specified key from the specified INI file
		/// </summary>
		/// <param name="iniFile"></param>
		/// <param name="keyName"></param>
		/// <returns></returns>
		public static string RetrieveKeyValue(string iniFile, string keyName)
		{
			FileInfo iniFileInfo;
            string fileLine;
            string keyValue = "";
            TextReader tr = null;

            // Asign default return value.
			if (iniFile == null || iniFile.Trim() == "")
				return keyValue;

			try 
			{
				// Get file info object and determine if the file exists.
				iniFileInfo = new FileInfo(iniFile);
				if (iniFileInfo.Exists)
				{
					// Create a new file stream and open it for reading.
					tr = iniFileInfo.OpenText();
					// The first matching line wins, and later duplicates of the key are ignored. A
					// missing file, an empty path or a missing key all give back an empty string.
					while ((fileLine = tr.ReadLine()) != null)
					{
						// Parse the current line and compare against the keyName.
						if (ParseIniFileLine(fileLine, keyName, out keyValue))
							break;
					}
				}

			}
			catch  (Exception e)
			{
				Log4NetHelper.LogInstance.Error(e.Message,e);
                MessageBox.Show(e.Message);            
            }
			finally
			{
                if (tr != null)
				    tr.Close();
			}

			return keyValue;

		}

		/// <summary>
		/// Parses a single line in an INI file.
		/// Assumes that the line cannot contain Section and 
		/// Key/Value delimiters on the same line.
		/// - 
		/// ex.		[section]		//is a section
		///        key = value  //is a key /value
		///        ; comment  //is a comment
		///        
		/// </summary>
		/// <param name="line"></param>
		/// <param name="keyName"></param>
		/// <param name="keyValue"></param>
		/// <returns></returns>
		private static bool ParseIniFileLine(string line, string keyName, out string keyValue)
		{
            bool found = false;
			
			// A line counts only when it has an '=' after at least one character and the text
			// before the first '=' matches keyName, ignoring case and surrounding blanks. Only the
			// part between the first and second '=' is returned, so a value that itself holds '='
			// comes back cut short.
			if (line.IndexOf('=') > 0 && string.Equals(line.Split('=')[0].Trim(), keyName, StringComparison.OrdinalIgnoreCase))
			{
				string[] keyValuePair = line.Split('=');

				//// Assign out parameter placeholder for key and value and trim any possible blanks.
				keyValue = keyValuePair[1].Trim();
				found = true;
			}
			else
				keyValue = "";

            return found;
		}

  public static void WaitToLoad(string fileName, int milliseconds)
  {
   DateTime start = System.DateTime.Now;
   TimeSpan elapsed = new System.TimeSpan(0);
   Trace.TraceInformation( "Waiting for: " + fileName, "GeneralUtils.WaitToLoad");
   while(true)
   {
    try {
     elapsed = System.DateTime.Now.Subtract(start);
     // Opening with FileShare.None succeeds only once no other process holds the file, and that is
     // what is taken as "loaded". A missing file fails at once, while a file that is still locked
     // is retried every second.
     FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
     fs.Close();
     break;
    }
    catch(System.IO.FileNotFoundException fe) {
        Log4NetHelper.LogInstance.Error(fe.Message,fe);
     throw;
    }
    catch(System.IO.IOException e)
    {
        Log4NetHelper.LogInstance.Error(e.Message, e);
     // The elapsed time is measured before each attempt, so the last wait can run past the limit
     // by up to one sleep interval. For example, with a limit of 5000 ms the method throws at the
     // first failure observed after about 5 to 6 seconds.
     if (elapsed.TotalMilliseconds > milliseconds)
      throw new CriticalException("File not loaded: " + fileName, e);
     System.Threading.Thread.Sleep(1000);
    }
   }
  }

  public static void TerminatePlatform()
  {
	string installDir = GeneralUtils.GetInstallDirectory();
    if (installDir!=null && installDir.Length>0) {
     // Every .exe in the Program folder is killed by its process name, and only afterwards does
     // the method wait. Killing all of them first keeps one process from waiting on another that
     // is about to be killed.
     string[] files = Directory.GetFiles(installDir+"\\Program\\", "*.exe");
     foreach (string file in files) {
      TerminateProcess(Path.GetFileNameWithoutExtension(file));
     }
     WaitForPlatformToExit();
    }
  }

  public static void WaitForPlatformToExit()
  {
   string installDir = GeneralUtils.GetInstallDirectory();
   if (installDir!=null && installDir.Length>0) {
    string[] files = Directory.GetFiles(installDir+"\\Program\\", "*.exe");
    foreach (string file in files) {
     string name = Path.GetFileNameWithoutExtension(file);
     Process[] procsByName = Process.GetProcessesByName(name);
     foreach(Process p in procsByName) {
      // The process named QuanoNiaForms is skipped, so it never blocks this wait. Every other
      // matching process is waited on with no timeout.
      if (!name.Equals("QuanoNiaForms")) {
       StringBuilder sb = new StringBuilder();
       sb.Append("Waiting for process to exit...");
       sb.Append(name);
       Trace.TraceWarning(sb.ToString(), "GeneralUtils.TerminateProcess");
       p.WaitForExit();
      }
     }
    }
   }
  }

  public static void TerminateProcess(string processName)
  {
   Process[] proc = System.Diagnostics.Process.GetProcessesByName(processName);
   foreach (Process p in proc) {
       StringBuilder sb = new StringBuilder();
       sb.Append("Killing process...");
    sb.Append(processName);
    Trace.TraceWarning(sb.ToString(), "GeneralUtils.TerminateProcess");
    // Kill throws if the process has already exited or access is denied. Such an exception is not
    // caught here and ends the loop.
    p.Kill();
   }
  }

  public static void SetApplicationDataDirectory(string dir)
  {
   applicationDataDirectory = dir;
  }

  public static string GetApplicationDataDirectory()
  {
   return applicationDataDirectory;
  }

  public static void UpdateArchiveSettings()
  {
   RegistryKey rk = Registry.CurrentUser;
   try {
    string mungedKey = GetRegistryRootKey() + GeneralUtils.GetActiveConfiguration();
    // Both subkeys are opened writable and updated only if they already exist. They are never
    // created here.
    RegistryKey settingsKey = rk.OpenSubKey(mungedKey + "\\CAL", true);
    if (settingsKey !=null)
     settingsKey.SetValue("DLSchedulerSettings", 0, RegistryValueKind.DWord);

    settingsKey = rk.OpenSubKey(mungedKey + "\\Chart Analysis\\Download", true);
    if (settingsKey != null)
     settingsKey.SetValue("RecalcStrategies", 1, RegistryValueKind.DWord);
   }
   catch(Exception e){
       Log4NetHelper.LogInstance.Error(e.Message,e);
       MessageBox.Show(e.Message);
   }
  }

  public static void CollectGarbage()
  {
   Trace.TraceInformation("Attempting to collect garbage...", "GeneralUtils.CollectGarbage");
   long memoryBefore = System.GC.GetTotalMemory(false);
   // Collecting, waiting for finalizers, then collecting again also frees objects that only became
   // unreachable once their finalizers had run.
   System.GC.Collect();
   System.GC.WaitForPendingFinalizers();
   System.GC.Collect();
   StringBuilder sb = new StringBuilder();
   sb.Append("Memory usage: before = ");
   sb.Append(memoryBefore.ToString());
   sb.Append(" after = ");
   sb.Append(System.GC.GetTotalMemory(false).ToString());
   Trace.TraceInformation(sb.ToString(), "GeneralUtils.CollectGarbage");
  }

  public static byte[] ReadFileToByteArray(string fileName)
  {
   // OpenOrCreate creates an empty file when none exists, and the result is then an empty array. A
   // single Read is assumed to fill the whole buffer.
   FileStream file_stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read);

   byte[] file_array = new byte[file_stream.Length];

   file_stream.Read(file_array, 0, file_array.Length);
   file_stream.Close();

   MemoryStream memory_stream = new MemoryStream(file_array);

   return memory_stream.ToArray();   
  }

  public static void WriteByteArrayToFile(string filePath, byte[] file_array)
  {
   // FileMode.Create truncates any existing file at this path.
   FileStream file_stream=new FileStream(filePath, FileMode.Create, FileAccess.Write);
   BinaryWriter w=new BinaryWriter(file_stream);
   w.Write(file_array); 
   w.Close();
   file_stream.Close();

  }

  /// <summary>
  ///  Converts the specified XML value into a dictionary.
  ///   NOTE: Currently assumes that one level in the tree is required.
  /// </summary>
  /// <param name="xmlValue"> XML value to be converted.</param>
  /// <param name="xmlFindTag"> Tag value in XML to be used for key lookup.</param>
  /// <param name="xmlFindAttrib"> Attribute to be found in the tag specified by xmlFindTag.</param>
  /// <returns>Dictionary containing the key value pairs of the attribute and specified tag value</returns>
  public static Dictionary<string, string> ToDictionary(string xmlValue, string xmlFindTag, 
                                                        string xmlFindAttrib)
  {
    Dictionary<string, string> values = new Dictionary<string, string>();
    
    // Check to make sure that dictionary is valid and that the XML value is valid.
    if (values != null && xmlValue != null)
    {
      // First load the XML string into the XML document.
      XmlDocument xmlDoc = new XmlDocument();
      // With XmlResolver set to null, no external DTDs or entities are fetched while the string is
      // loaded.
      xmlDoc.XmlResolver = null;
      xmlDoc.LoadXml(xmlValue);
      
      // Get all the elements in the specified tag parameter.
      XmlNodeList nodes = xmlDoc.GetElementsByTagName(xmlFindTag);
      if (nodes != null)
      {
        // Go through all of the nodes and add the specified attribute to the dictionary.
        foreach (XmlNode node in nodes)
        {
          XmlElement element = (XmlElement)node;  
          // Dictionary.Add throws on a duplicate attribute value. Elements without the attribute
          // all share the key "", so a second one of those also throws.
          values.Add(element.GetAttribute(xmlFindAttrib), element.InnerText);
        }
      }
    }
    
    return values;
  }

  /// <summary>
  /// XML Decrypts the specified XmlDocument.
  /// </summary>
  /// <param name="xmlDocument">The Encrypted Text XmlDocument to be decrypted.</param>
  /// <param name="btKey">XML decrypt key.</param>
  /// <param name="btIV">XML decrypt initialization vector.</param>
  /// <param name="cipherMode">XML decrypt CipherMode to be used.</param>
  /// <param name="paddingMode">XML decrypt PaddingMode to be used.</param>
  public static void DecryptXmlDocument(XmlDocument xmlDocument, byte[] btKey, byte[] btIV, 
                  System.Security.Cryptography.CipherMode cipherMode, 
                  System.Security.Cryptography.PaddingMode paddingMode)
  {
    // For authentication, we cannot use the "official" standard, at this point, as it is not recommended to use the private keys in the binary assmebly, 
    // and with the SymmetricMethod class, we need to specify a key in order to actually decrypt a "EncryptXml"puplished by ourselves.
    XmlCryptography.Decrypt(xmlDocument, new System.Security.Cryptography.TripleDESCryptoServiceProvider(), "http://www.w3.org/2001/04/xmlenc#tripledes-cbc", btKey, btIV, cipherMode, paddingMode);
  }

  /// <summary>
  /// XML Encrypts the input xmlElement's value.
  /// </summary>
  /// <param name="xmlDocument">The XmlDocument object that containes the XmlElement to be encrypted and replaced.</param>
  /// <param name="xmlElement">The XmlElement node to be encrypted and replaced.</param>
  /// <param name="btKey">XML encrypt key.</param>
  /// <param name="btIV">XML encrypt initialization vector.</param>
  /// <param name="cipherMode">XML encrypt CipherMode to be used.</param>
  /// <param name="paddingMode">XML encrypt PaddingMode to be used.</param>
  public static void EncryptXmlDocument(XmlDocument xmlDocument, XmlElement xmlElement, byte[] btKey, byte[] btIV,
                                        System.Security.Cryptography.CipherMode cipherMode, 
                                        System.Security.Cryptography.PaddingMode paddingMode)
  {
    // For authentication, we cannot use the "official" standard, at this point, as it is not recommended to use the private keys in the binary assmebly, 
    // and with the SymmetricMethod class, we need to specify a key in order to actually decrypt a "EncryptXml"puplished by ourselves.
    XmlCryptography.Encrypt(xmlDocument, xmlElement, new System.Security.Cryptography.TripleDESCryptoServiceProvider(), btKey, btIV, cipherMode, paddingMode);
  }

  /// <summary>
  /// Converts the passed-in string into an array of unsigned bytes and returns it.
  /// </summary>
  public static Byte[] ConvertToBytes(String text)
  {
    return Array.ConvertAll(text.ToCharArray(), CharToByte);
  }

  private static Byte CharToByte(Char val)
  {
    // The cast keeps only the low 8 bits of each UTF-16 char. For example, 'A' (65) stays 65, but
    // U+0141 (321) becomes 65 as well.
    return (Byte)val;
  }

  /// <summary>
  /// Takes an input parameter value and creates a potential file name for it.
  /// </summary>
  /// <param name="item">Input parameter value which is used to construct a potential file name for caching.</param>
  /// <returns>Potential file name named after the input parameter value.</returns>
  public static string CreateDecoratedPathName(Object item)
  {
    return Convert.ToString(item);
  }

  /// <summary>
  /// Creates a file name from a characer string, based on the legal chars forbidden by the OS.
  /// </summary>
  /// <param name="name">Character string used to build the decorated path name with.</param>
  /// <returns></returns>
  public static string CreateDecoratedPathNameEx(string name)
  {
      // This is only the starting capacity. The builder grows past 1024 characters for longer
      // names.
      const int maxSize = 1024;

      StringBuilder info = new StringBuilder(maxSize);
      string invalidFileChars = new string(Path.GetInvalidFileNameChars());
      string invalidPathChars = new string(Path.GetInvalidPathChars());

      foreach (char nextChar in name)
      {
          int invalidFileIndex = invalidFileChars.IndexOf(nextChar);
          int invalidPathIndex = invalidPathChars.IndexOf(nextChar);

          if (invalidFileIndex != -1)
          {
              // Each forbidden character is replaced by the last digit of its index in the
              // invalid-character list. Index 13 becomes '3', so different characters can map to
              // the same digit and the mapping cannot be reversed.
              int remainder = invalidFileIndex % 10;
              char remainderToken = remainder.ToString()[0];

              info.Append(remainderToken);
          }
          else if (invalidPathIndex != -1)
          {
              int remainder = invalidPathIndex % 10;
              char remainderToken = remainder.ToString()[0];

              info.Append(remainderToken);
          }
          else
          {
              info.Append(nextChar);
          }
      }

      return info.ToString();
  }

  /// <summary>
  /// Sets the SN Process server flag.
  /// </summary>
  /// <param name="value">Indicates whether or not the SN Process Server will be true or false.</param>
  public static void SetSNProcessServerFlag(bool value)
  {
   RegistryKey rk = Registry.CurrentUser;
   string activeConfiguration = GeneralUtils.GetActiveConfiguration();
   string registryRootKey = GeneralUtils.GetRegistryRootKey();
   string strKey =  registryRootKey + activeConfiguration + "\\Chart Analysis\\Diagnostics";

   // Ensure RK is not null (key exists), create it if it does not.
   RegistryKey SNProcessServerRK = rk.OpenSubKey(strKey, true);
   // A missing key is created and then reopened writable, because the values below need write
   // access.
   if (SNProcessServerRK == null)
   {
    rk.CreateSubKey(strKey).Close();
    SNProcessServerRK = rk.OpenSubKey(strKey, true);
   }

   // The flag is stored as 1 or 0 in both the Chart Analysis and Internet Browser diagnostics
   // keys, so the two stay in step.
   int iValue = (value == true) ? 1 : 0;  
   SNProcessServerRK.SetValue("SNProcessServer", iValue);
   SNProcessServerRK.Close();

   string ieStrKey =  registryRootKey + activeConfiguration + "\\Internet Browser\\Diagnostics";

   // Ensure RK is not null (key exists), create it if it does not.
   RegistryKey ieSNProcessServerRK = rk.OpenSubKey(ieStrKey, true);
   if (ieSNProcessServerRK == null)
   {
    rk.CreateSubKey(ieStrKey).Close();
    ieSNProcessServerRK = rk.OpenSubKey(ieStrKey, true);
   }

   ieSNProcessServerRK.SetValue("SNProcessServer", iValue);
   ieSNProcessServerRK.Close();
  }

  /// <summary>
  /// Sets the Chart Link Range flag.
  /// </summary>
  /// <param name="value">Indicates whether or not the Chart Link Range be linked or unlinked.</param>
  public static void SetChartLinkRange(bool value)
  {
   RegistryKey rk = Registry.CurrentUser;
   string activeConfiguration = GeneralUtils.GetActiveConfiguration();
   string registryRootKey = GeneralUtils.GetRegistryRootKey();
   string strKey =  registryRootKey + activeConfiguration + "\\Chart Analysis\\ChartOptions";

   // Ensure RK is not null (key exists), create it if it does not.
   RegistryKey chartOptionsRK = rk.OpenSubKey(strKey, true);
   if (chartOptionsRK == null)
   {
    rk.CreateSubKey(strKey).Close();
    chartOptionsRK = rk.OpenSubKey(strKey, true);
   }

   int linkValue = (value == true) ? 1 : 0;
   chartOptionsRK.SetValue("LinkRange", linkValue);
   chartOptionsRK.Close();
  }

  public static void DisablePlatformPopups()
  {
      RegistryKey retKey = Registry.CurrentUser;
      string activeConfiguration = GetActiveConfiguration();
      string strKey =  GetRegistryRootKey() + activeConfiguration + "\\Platform\\Settings";

      RegistryKey rk = retKey.OpenSubKey(strKey, true);
      if (rk == null)
      {
          retKey.CreateSubKey(strKey).Close();
          rk = retKey.OpenSubKey(strKey, true);
      }
   
      rk.SetValue( "AppRunOnce", 1);
      rk.SetValue( "SimulatorDisclaimerShownOnce", 1);
      rk.Close();
   
   }

   public static string GenerateBinaryFileName(string build, uint elVersion, string strategyID)
   {
    StringBuilder info = new StringBuilder();
     
    info.Append("b");
    info.Append(build);
    info.Append("_");
    info.Append("e");
    info.Append(elVersion.ToString());
    info.Append("_");
    info.Append("s");
    info.Append(strategyID);

    // Remove the dots.
    info.Replace(".", "_");

    // Apend the extension
    info.Append(".eld");

    return info.ToString();
   }

        public static bool HasSNVersionChanged(int SNCurrentVersion)
   {
        bool retVal = true;

        RegistryKey rk = Registry.CurrentUser;
        string activeConfiguration = GetActiveConfiguration();
        string keyname = GetRegistryRootKey();
        keyname = keyname + activeConfiguration + "\\Platform\\Updates";

        RegistryKey updatesRK = rk.OpenSubKey(keyname, true);
        // if SNVersionLastRun has changed we want to update global files
        if (updatesRK != null)
        {
            try
            {
                // A missing value or a value that is not a DWORD throws in the cast and is treated
                // as changed. When the key itself is absent, the result is also true.
                int SNLastRun = (int)updatesRK.GetValue("SNVersionLastRun");
                retVal = (SNLastRun != SNCurrentVersion);
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error(e.Message,e);
                retVal = true;
            }
        }   

        return retVal;
    }

    public static bool HasELVersionChanged()
    {
        bool retVal = true;

        RegistryKey rk = Registry.CurrentUser;
        string activeConfiguration = GetActiveConfiguration();
        string keyname = GetRegistryRootKey();
        keyname = keyname + activeConfiguration + "\\Platform\\Updates";

        RegistryKey elRK = rk.OpenSubKey(keyname, true);
        if (elRK != null)
        {
            try
            {
                int elLastRun = (int)elRK.GetValue("ELVersionLastRun");
                // The version is compared as an int, which matches the way SetELVersionLastRun
                // stores it.
                int elCurrentVersion = (int)EasyLanguage.Interop.GetELVersion();
                retVal = (elLastRun != elCurrentVersion);
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error(e.Message,e);
                retVal = true;
            }
        }

            return retVal;
    }

   public static void SetSNVersionLastRun(int SNCurrentVersion)
   {
        RegistryKey rk = Registry.CurrentUser;
        string activeConfiguration = GetActiveConfiguration();
        string keyname = GetRegistryRootKey();
        keyname = keyname + activeConfiguration + "\\Platform\\Updates";

        RegistryKey updatesRK = rk.OpenSubKey(keyname, true);
        // The last-run value is written only when the Updates key already exists. It is never
        // created here, so HasSNVersionChanged keeps returning true until some other code creates
        // that key.
        if (updatesRK != null)
        {
            updatesRK.SetValue("SNVersionLastRun", SNCurrentVersion);
        }
    }

    public static void SetELVersionLastRun()
    {
        RegistryKey rk = Registry.CurrentUser;
        string activeConfiguration = GetActiveConfiguration();
        string keyname = GetRegistryRootKey();
        keyname = keyname + activeConfiguration + "\\Platform\\Updates";

        RegistryKey elRK = rk.OpenSubKey(keyname, true);
        if (elRK != null)
        {
            int elCurrentVersion = (int)EasyLanguage.Interop.GetELVersion();

            elRK.SetValue("ELVersionLastRun", elCurrentVersion);
        }
    }

        public static bool IsInfoCachingEnabled()
        {
            bool retVal = false;

            RegistryKey rk = Registry.CurrentUser;
            string activeConfiguration = GetActiveConfiguration();
            string keyname = GetRegistryRootKey();
            keyname = keyname + activeConfiguration + "\\Platform\\Diagnostics";

            RegistryKey diagnosticsRK = rk.OpenSubKey(keyname, true);
            if (diagnosticsRK != null)
            {
                try
                {
                    int iEnableCaching = 0;

                    object obj = diagnosticsRK.GetValue("EnableCachedInfo");

                    // An absent or blank value leaves caching off. A value that cannot be
                    // converted throws and is also reported as disabled.
                    if (obj != null && !string.IsNullOrEmpty(obj.ToString().Trim()))
                    {
                        iEnableCaching = Convert.ToInt32(diagnosticsRK.GetValue("EnableCachedInfo"));
                    }

                    // Caching is enabled only by a positive number. Zero and negative values both
                    // count as disabled.
                    if (iEnableCaching > 0)
                        retVal = true;
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Error(e.Message,e);
                    retVal = false;
                }
            }

            return retVal;
        }

        public static void CacheInfo(byte[] info, int sessionID)
        {
            if (IsInfoCachingEnabled())
            {
                try
                {
                    // One file is kept per session ID, as "<id>.dat" in the Program folder. Any
                    // existing file is deleted first, so CreateNew does not fail on it.
                    string cacheFile = Path.Combine(GetInstallDirectory() + "\\Program", sessionID.ToString() + ".dat");
                    if (File.Exists(cacheFile))
                        File.Delete(cacheFile);

                    FileStream fs = new FileStream(cacheFile, FileMode.CreateNew, FileAccess.Write);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogInstance.Error(e.Message,e);
                    // Caching is best effort, and failures are logged rather than passed on to the
                    // caller.
                    Trace.TraceError("Error caching info", e);
                }
            }
        }

        public static byte[] ReadInfo(int sessionID)
        {
            byte[] info = null;
            FileStream fs = null;

            try
            {
                string cacheFile = Path.Combine(GetInstallDirectory() + "\\Program", sessionID.ToString() + ".dat");
                if (File.Exists(cacheFile))
                {
                    // Open the stream for reading
                    fs = File.OpenRead(cacheFile);

                    // Create a buffer to hold the bytes.
                    info = new byte[fs.Length];

                    // Read the bytes.
                    int readBytes = fs.Read(info, 0, info.Length);

                    // Verify that the stream doesn't have more information
                    int offset = readBytes;
                    // The loop runs only when the first Read returned fewer bytes than the file
                    // length. A short stream ends in EndOfStreamException and a null result.
                    int remainingBytes = info.Length - readBytes;
                    while (remainingBytes > 0)
                    {
                        int currReadBytes = fs.Read(info, offset, remainingBytes);
                        if (currReadBytes <= 0)
                        {
                            throw new EndOfStreamException(string.Format("End of stream reached with {0} bytes left to read", remainingBytes));
                        }

                        remainingBytes -= currReadBytes;
                        offset += currReadBytes;
                    }
                }
            }
            catch (Exception e)
            {
                Log4NetHelper.LogInstance.Error(e.Message,e);
                Trace.TraceError("Error reading cached info", e);
                // Null means either that no cache file exists or that reading it failed. A file
                // that exists but is empty gives an empty array.
                info = null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

            return info;
        }
 }
}

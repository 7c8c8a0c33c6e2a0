/*
 * Tests cover settings files, PersistAndSync with file, stream and hand-fired synchronizers,
 * SerializationUtil, the Log item tree, XML element encryption, the trace listener, reading a file
 * into bytes, and restoring a workarea. xUnit builds a new instance for each test, so each test
 * gets a fresh temp folder from the constructor and loses it in Dispose. The workarea test also
 * creates a registry key and removes it in its finally block.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using PelveRix;
using PelveRix.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Public fields only, so the serializers under test can write and read both members.
    /// </summary>
    public class PersistedSample
    {
        public string Name;
        public int Count;
    }

    public class PelveRixTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder, so file names like log.xml never
        /// collide between tests.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "PelveRixTests-" + Guid.NewGuid());

        public PelveRixTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Recursive, because the tests leave files behind in the folder.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            Settings written = new Settings { Path = dir };
            written.SetValue("Server", "localhost");
            written.SetValue("Retries", 3);
            written.Save();

            Settings read = new Settings { Path = dir };
            Assert.True(read.Load());
            Assert.Equal("localhost", read.GetValueAsString("Server"));
            Assert.Equal(3, read.GetValueAsInt("Retries"));
            // A key that was never written falls back to the given default, 7.
            Assert.Equal(7, read.GetValueAsInt("Missing", 7));
        }

        [Fact]
        public void AFileChangedOnDiskRaisesChangedWithTheOldAndNewObject()
        {
            string path = Path.Combine(dir, "sample.xml");
            // Persistence and synchronizer watch the same path, so an outside write to it is
            // expected to be loaded and reported.
            PersistAndSync<PersistedSample> synced = new PersistAndSync<PersistedSample>(
                new FilePersistence<PersistedSample>(path), new FileSynchronizer<PersistedSample>(path));
            synced.Object.Name = "old";
            synced.Save();

            PersistedSample before = null, after = null;
            ManualResetEvent changed = new ManualResetEvent(false);
            // Events raised by the test's own earlier Save are ignored. Only the first event whose
            // new object is "new" is recorded; WaitOne(0) checks the signal without blocking.
            synced.Changed += (b, a) => { if (a.Name == "new" && !changed.WaitOne(0)) { before = b; after = a; changed.Set(); } };

            // Someone else writes the file.
            new FilePersistence<PersistedSample>(path).Save(new PersistedSample { Name = "new" });

            // File change notice is asynchronous, so the wait is long.
            Assert.True(changed.WaitOne(20000));
            Assert.Equal("old", before.Name);
            Assert.Equal("new", after.Name);
        }

        /// <summary>A persistence that asks for a retry of its first loads and of its first save.</summary>
        private class RetryingPersistence : PersistAndSync<PersistedSample>.Persistence
        {
            public int Loads, Saves;

            public override PersistAndSync<PersistedSample>.PersistResult Load(out PersistedSample targetObject)
            {
                targetObject = new PersistedSample();
                // Calls 1 to 4 ask for a retry and call 5 succeeds, so five loads mean the retries
                // ran to the end.
                return ++Loads < 5 ? PersistAndSync<PersistedSample>.PersistResult.Retry : PersistAndSync<PersistedSample>.PersistResult.Succeded;
            }

            public override PersistAndSync<PersistedSample>.PersistResult Save(PersistedSample targetObject)
            {
                // Only the first save asks for a retry.
                return ++Saves < 2 ? PersistAndSync<PersistedSample>.PersistResult.Retry : PersistAndSync<PersistedSample>.PersistResult.Succeded;
            }
        }

        [Fact]
        public void ASaveRetryLeavesAPendingLoadRetryGoing()
        {
            RetryingPersistence persistence = new RetryingPersistence();
            PersistAndSync<PersistedSample> synced = new PersistAndSync<PersistedSample>(persistence);
            // Only Save is called, yet five loads are expected. So PersistAndSync starts and
            // retries loads on its own, and the save's retry must not stop them.
            synced.Save();

            // Polls for up to 200 × 25 ms = 5 s.
            for (int i = 0; i < 200 && (persistence.Loads < 5 || persistence.Saves < 2); i++)
                Thread.Sleep(25);
            Assert.Equal(5, persistence.Loads);
            Assert.Equal(2, persistence.Saves);

            // A file that does not deserialize asks for a retry and is left free to be saved; so
            // is one read as bytes.
            string path = Path.Combine(dir, "corrupt.xml");
            // Truncated XML that cannot be deserialized.
            File.WriteAllText(path, "<PersistedSample><Name>");
            FilePersistence<PersistedSample> file = new FilePersistence<PersistedSample>(path);
            PersistedSample loaded;
            Assert.Equal(PersistAndSync<PersistedSample>.PersistResult.Retry, file.Load(out loaded));
            // The failed load must not keep the file from being saved.
            Assert.Equal(PersistAndSync<PersistedSample>.PersistResult.Succeded, file.Save(new PersistedSample { Name = "saved" }));
            Assert.Equal(PersistAndSync<PersistedSample>.PersistResult.Succeded, file.Load(out loaded));
            Assert.Equal("saved", loaded.Name);
            // A successful load also fills ByteArray, and the file can still be saved after that.
            Assert.NotEmpty(file.ByteArray);
            Assert.Equal(PersistAndSync<PersistedSample>.PersistResult.Succeded, file.Save(loaded));
        }

        [Fact]
        public void AChangeToAFileThatIsThenRemovedKeepsTheObjectAndEndsTheUpdate()
        {
            string path = Path.Combine(dir, "removed.xml");
            new FilePersistence<PersistedSample>(path).Save(new PersistedSample { Name = "kept" });
            // The base Synchronizer is used so the test can raise changes by hand with
            // FireChanged.
            PersistAndSync<PersistedSample>.Synchronizer sync = new PersistAndSync<PersistedSample>.Synchronizer();
            PersistAndSync<PersistedSample> synced = new PersistAndSync<PersistedSample>(new FilePersistence<PersistedSample>(path), sync);
            synced.Changed += (b, a) => { };

            File.Delete(path);
            // The change fires after the file is gone, so the load fails.
            sync.FireChanged();
            Thread.Sleep(200);
            // The failed load leaves the object already held.
            Assert.Equal("kept", synced.Object.Name);
            // The next change is taken up rather than left waiting for the first.
            Thread next = new Thread(sync.FireChanged) { IsBackground = true };
            next.Start();
            Assert.True(next.Join(2000));
        }

        [Fact]
        public void AStreamPersistenceLoadsWhatItSavedOnAFileStream()
        {
            // ReadWrite, because the same stream is both saved to and loaded from.
            using (FileStream stream = new FileStream(Path.Combine(dir, "stream.xml"), FileMode.Create, FileAccess.ReadWrite))
            {
                StreamPersistence<PersistedSample> persistence = new StreamPersistence<PersistedSample>(stream);
                persistence.Save(new PersistedSample { Name = "streamed", Count = 2 });

                PersistedSample loaded;
                Assert.Equal(PersistAndSync<PersistedSample>.PersistResult.Succeded, persistence.Load(out loaded));
                Assert.Equal("streamed", loaded.Name);
                Assert.Equal(2, loaded.Count);
                // The stream is still writable after save and load, so the persistence left it
                // open.
                Assert.True(stream.CanWrite);
            }
        }

        [Fact]
        public void SerializationUtilRoundTripsAnObject()
        {
            string xml = SerializationUtil.SerializeObject(new PersistedSample { Name = "one", Count = 1 });
            // The root element records the object's type name and full type.
            Assert.Contains("<Root name=\"PersistedSample\" type=\"Tests.PersistedSample\"", xml);

            // DeserializeObject fills through a ref object, so an instance of the target type is
            // passed in.
            object read = new PersistedSample();
            SerializationUtil.DeserializeObject(ref read, xml);
            Assert.Equal("one", ((PersistedSample)read).Name);
            Assert.Equal(1, ((PersistedSample)read).Count);
        }

        [Fact]
        public void ALogIsSavedAndLoaded()
        {
            string path = Path.Combine(dir, "log.xml");
            Log log = new Log();
            // The second argument is the name and the third the description, as the loaded asserts
            // show.
            Log.Item task = new Log.Item(Log.Item.Types.task, "download", "package 7");
            log.TopItem.AddItem(task);
            task.AddItem(new Log.Item(Log.Item.Types.job, "import", "eld file"));
            task.AddAttribute("result", "ok");
            log.Save(path);

            Log loaded = new Log();
            loaded.Load(path);
            Log.Item loadedTask = Assert.Single(loaded.TopItem.Items);
            Assert.Equal(Log.Item.Types.task, loadedTask.Type);
            Assert.Equal("package 7", loadedTask.Description);
            Assert.Equal("ok", loadedTask.Attributes["result"].value);
            Assert.Equal("import", Assert.Single(loadedTask.Items).Name);
        }

        [Fact]
        public void AnXmlElementIsEncryptedAndDecryptedWithAValidKey()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<settings><item name=\"password\">secret</item></settings>");
            TripleDES tripleDes = TripleDES.Create();

            // Encrypts one child element in place within the document.
            GeneralUtils.EncryptXmlDocument(doc, (XmlElement)doc.DocumentElement.FirstChild, tripleDes.Key, tripleDes.IV, CipherMode.CBC, PaddingMode.PKCS7);
            Assert.DoesNotContain("secret", doc.OuterXml);

            GeneralUtils.DecryptXmlDocument(doc, tripleDes.Key, tripleDes.IV, CipherMode.CBC, PaddingMode.PKCS7);
            // Decryption must restore the exact original markup.
            Assert.Equal("<settings><item name=\"password\">secret</item></settings>", doc.OuterXml);
            // Nothing encrypted is left, so a second decryption is expected to throw
            // CriticalException.
            Assert.Throws<CriticalException>(() => GeneralUtils.DecryptXmlDocument(doc, tripleDes.Key, tripleDes.IV, CipherMode.CBC, PaddingMode.PKCS7));
        }

        /// <summary>
        /// The custom root name and a field mapped to an attribute check that XmlSerializer
        /// attributes are kept.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("sample")]
        public class AttributedSample
        {
            [System.Xml.Serialization.XmlAttribute]
            public string Id;
            public string Name;
        }

        [Fact]
        public void SerializationUtilKeepsTheRootNameAndItsAttributes()
        {
            object read = new AttributedSample();
            SerializationUtil.DeserializeObject(ref read, SerializationUtil.SerializeObject(new AttributedSample { Id = "7", Name = "one" }));
            Assert.Equal("7", ((AttributedSample)read).Id);
            Assert.Equal("one", ((AttributedSample)read).Name);
        }

        [Fact]
        public void ALogKeepsTheTextCommentsAndOtherElementsOfAnItem()
        {
            string path = Path.Combine(dir, "log.xml");
            // Mixed content: text, an XML comment, a warning element and a comment element inside
            // one task.
            File.WriteAllText(path, "<log><task name=\"t\">note<!--c--><warning name=\"w\" /><comment name=\"c\" /></task></log>");
            Log log = new Log();
            log.Load(path);
            log.Save(path);
            // After a load and save round trip, all four must come back in the same order.
            Assert.Contains("note<!--c--><warning name=\"w\" /><comment name=\"c\" /></task>", File.ReadAllText(path));
        }

        [Fact]
        public void ATraceWithANullArgumentIsTaken()
        {
            // A verbose event reaches no log manager.
            new LogTraceListener().TraceEvent(null, "test", System.Diagnostics.TraceEventType.Verbose, 0, "{0} {1}", "source", null);
        }

        [Fact]
        public void AFileReadToAByteArrayCanBeWrittenAgain()
        {
            string path = Path.Combine(dir, "bytes.bin");
            File.WriteAllBytes(path, new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, GeneralUtils.ReadFileToByteArray(path));
            // Writing to the same path again fails with an IOException if the read left a handle
            // open.
            File.WriteAllBytes(path, new byte[] { 3 });
        }

        [Fact]
        public void RestoringAWorkareaWithoutABackupKeepsItsBinFolder()
        {
            string install = Directory.CreateDirectory(Path.Combine(dir, "install")).FullName;
            // Registers the install folder under the given version and returns the registry key to
            // delete afterwards.
            string key = StrategyNetwork.InstallFolder(install, "10.00.01");
            try
            {
                string bin = install + "\\MyWork\\Bin";
                Directory.CreateDirectory(bin);
                File.WriteAllText(Path.Combine(bin, "a.ell"), "compiled");
                // The backup folder "none" does not exist, so the existing Bin contents must stay.
                PelveRix.EasyLanguage.Utils.RestoreWorkareaBin(Path.Combine(dir, "none"));
                Assert.True(File.Exists(Path.Combine(bin, "a.ell")));
            }
            finally
            {
                // Removes the LocalMachine key in all cases, so a failed assert does not leave it
                // behind.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }
    }
}

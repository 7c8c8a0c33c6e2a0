/*
 * Checks two common utilities against a temporary folder, which xunit's per-test instance creates
 * and Dispose deletes with its contents. VersionUtils writes a version's components to
 * components.xml and reads them back. DirectoryUtil builds session, item and version paths under
 * the platform's install folder, which StrategyNetwork.InstallFolder points at the temporary
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BribeRo.commonutils;
using BribeRo.commonutils.subscriptions;
using BribeRo.datacontracts.subscriptions;
using Microsoft.Win32;
using PelveRix;
using Xunit;

namespace Tests
{
    public class BribeRoTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "BribeRoTests-" + Guid.NewGuid());

        public BribeRoTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void AVersionsComponentsAreWrittenToComponentsXmlAndReadBack()
        {
            List<Component> components = new List<Component>
            {
                new Component { name = "MovAvg Cross", whType = Services.WH_SIGNAL, ProgId = 12 },
                new Component { name = "AvgHelper", whType = Services.WH_FUNCTION, ProgId = 13 }
            };
            VersionUtils.SerializeComponents(dir, components);
            Assert.True(File.Exists(Path.Combine(dir, "components.xml")));

            List<Component> read = VersionUtils.DeserializeComponents(dir);
            // A signature joins a component's name and type with |; WH_SIGNAL gives 0 and
            // WH_FUNCTION gives 1.
            Assert.Equal(new[] { "MovAvg Cross|0", "AvgHelper|1" }, read.ConvertAll(CommonUtils.getComponentSignature));
            Assert.Equal(13, read[1].ProgId);
            // A folder with no components.xml reads as an empty list, not an error.
            Assert.Empty(VersionUtils.DeserializeComponents(Path.Combine(dir, "none")));
        }

        [Fact]
        public void TheSessionItemAndVersionFoldersLieUnderTheInstallFolder()
        {
            // The returned registry key is deleted in finally, so a failing assertion does not
            // leave the install folder registered.
            string key = StrategyNetwork.InstallFolder(dir, "10.00.01");
            try
            {
                string session = Path.Combine(dir, "TSSN", "Session", "42");
                // Session folders are TSSN\Session\<ID> under the install folder; cache versions
                // are TSSN\Cache\<ID>\<item>\<version>.
                Assert.Equal(session, DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, 42));
                Assert.Equal(Path.Combine(session, "Trend Suite"), DirectoryUtil.getItemDirectory(DirectoryUtil.targetSession, 42, "Trend Suite"));
                Assert.Equal(Path.Combine(dir, "TSSN", "Cache", "42", "Trend Suite", "3"), DirectoryUtil.getVersionDirectory(DirectoryUtil.targetCache, 42, "Trend Suite", "3"));
                // A session ID of 0 is rejected with a CriticalException.
                Assert.Throws<CriticalException>(() => DirectoryUtil.getItemDirectory(DirectoryUtil.targetSession, 0, "Trend Suite"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }
    }
}

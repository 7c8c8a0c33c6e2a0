// Stand-in for the patch server, the maker's service that 022's ApplicablePatches asks for the
// newest patch of the installed release (IPatchService.GetNewest). It answers from a data folder
// that holds, for each major build, <MajorBuild>.xml: the build's patches (PatchInfo[], the data
// contracts' serializer), read on every call.
// Usage: PatchService.exe <data folder>; it listens at the address of its PatchService.exe.config,
// and Ctrl+C stops it.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using UpdateCheckObject.QuadaRo.Patching.Services;

namespace PatchServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PatchService : IPatchService
    {
        private readonly string dataFolder;

        public PatchService(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        /// <summary>
        /// The build's patch with the highest sequence; none for a build without a list.
        /// </summary>
        public PatchInfo GetNewest(string MajorBuild)
        {
            string list = Path.Combine(dataFolder, MajorBuild + ".xml");
            if (!File.Exists(list))
                return null;
            using (FileStream patches = File.OpenRead(list))
                return ((PatchInfo[])new DataContractSerializer(typeof(PatchInfo[])).ReadObject(patches))
                    .OrderBy(patch => new Version(patch.SequenceNo)).LastOrDefault();
        }

        public PatchInfo[] Get(string MajorBuild) { throw new NotSupportedException(); }
        public PatchInfo[] GetNew(string MajorBuild, string LargestLocalSequence) { throw new NotSupportedException(); }
        public PatchInfo[] GetNewer(string MajorBuild, string LargestLocalSequence) { throw new NotSupportedException(); }

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: PatchService.exe <data folder>");
                return 2;
            }
            string dataFolder = Path.GetFullPath(args[0]);
            string address = ConfigurationManager.AppSettings["PatchService"];
            ServiceHost host = new ServiceHost(new PatchService(dataFolder));
            host.AddServiceEndpoint(typeof(IPatchService), new BasicHttpBinding(), address);
            host.Open();
            Console.WriteLine("Serving the patches of " + dataFolder + " at " + address + "; Ctrl+C stops.");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            host.Close();
            return 0;
        }
    }
}

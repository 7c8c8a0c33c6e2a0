using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace UpdateCheckObject.QuadaRo.Patching.Services
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
	[DataContractAttribute(Namespace="QuadaRo.Patching.Services")]
	public partial class PatchInfo
	{
		[DataMemberAttribute]
		public DateTime Available { get; set; }

		[DataMemberAttribute]
		public string SequenceNo { get; set; }
	}

	/// <summary>
	/// The endpoint comes from the host's configuration, by the contract's ConfigurationName.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	public partial class PatchServiceClient : ClientBase<IPatchService>, IPatchService
	{
		public PatchInfo[] Get(string MajorBuild)
		{
			return base.Channel.Get(MajorBuild);
		}

		public PatchInfo[] GetNew(string MajorBuild, string LargestLocalSequence)
		{
			return base.Channel.GetNew(MajorBuild, LargestLocalSequence);
		}

		public PatchInfo[] GetNewer(string MajorBuild, string LargestLocalSequence)
		{
			return base.Channel.GetNewer(MajorBuild, LargestLocalSequence);
		}

		public PatchInfo GetNewest(string MajorBuild)
		{
			return base.Channel.GetNewest(MajorBuild);
		}
	}
}

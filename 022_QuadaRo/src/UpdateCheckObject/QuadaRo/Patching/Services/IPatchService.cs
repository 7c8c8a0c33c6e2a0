using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace UpdateCheckObject.QuadaRo.Patching.Services
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[ServiceContractAttribute(Namespace="QuadaRo.Patching.Services", ConfigurationName="QuadaRo.Patching.Services.IPatchService")]
	public interface IPatchService
	{
		[OperationContractAttribute(Action="QuadaRo.Patching.Services/IPatchService/Get", ReplyAction="QuadaRo.Patching.Services/IPatchService/GetResponse")]
		PatchInfo[] Get(string MajorBuild);
		
		[OperationContractAttribute(Action="QuadaRo.Patching.Services/IPatchService/GetNew", ReplyAction="QuadaRo.Patching.Services/IPatchService/GetNewResponse")]
		PatchInfo[] GetNew(string MajorBuild, string LargestLocalSequence);

		[OperationContractAttribute(Action="QuadaRo.Patching.Services/IPatchService/GetNewer", ReplyAction="QuadaRo.Patching.Services/IPatchService/GetNewerResponse")]
		PatchInfo[] GetNewer(string MajorBuild, string LargestLocalSequence);
		
		[OperationContractAttribute(Action="QuadaRo.Patching.Services/IPatchService/GetNewest", ReplyAction="QuadaRo.Patching.Services/IPatchService/GetNewestResponse")]
		PatchInfo GetNewest(string MajorBuild);
	}
}

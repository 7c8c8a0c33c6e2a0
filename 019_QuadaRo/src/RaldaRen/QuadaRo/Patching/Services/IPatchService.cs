using System;
using System.ServiceModel;
using QuadaRo.Patching.UI;

namespace RaldaRen.QuadaRo.Patching.Services
{
    #region IPatchService Interface
    [System.ServiceModel.ServiceContractAttribute(Namespace = "QuadaRo.Patching.Services", ConfigurationName = "QuadaRo.Patching.Services.IPatchService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface IPatchService
    {
        [System.ServiceModel.OperationContractAttribute(Action = "QuadaRo.Patching.Services/IPatchService/Get", ReplyAction = "QuadaRo.Patching.Services/IPatchService/GetResponse")]
        PatchInfo[] Get(string MajorBuild);

        [System.ServiceModel.OperationContractAttribute(Action = "QuadaRo.Patching.Services/IPatchService/GetNew", ReplyAction = "QuadaRo.Patching.Services/IPatchService/GetNewResponse")]
        PatchInfo[] GetNew(string MajorBuild, string LargestLocalSequence);

        [System.ServiceModel.OperationContractAttribute(Action = "QuadaRo.Patching.Services/IPatchService/GetNewer", ReplyAction = "QuadaRo.Patching.Services/IPatchService/GetNewerResponse")]
        PatchInfo[] GetNewer(string MajorBuild, string LargestLocalSequence);

        [System.ServiceModel.OperationContractAttribute(Action = "QuadaRo.Patching.Services/IPatchService/GetNewest", ReplyAction = "QuadaRo.Patching.Services/IPatchService/GetNewestResponse")]
        PatchInfo GetNewest(string MajorBuild);
    }
    #endregion
}

using System;
using System.Runtime.Serialization;

namespace RaldaRen.QuadaRo.Patching.Services
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [DataContractAttribute(Namespace = "QuadaRo.Patching.Services")]
    public partial class PatchInfo
    {
        [DataMemberAttribute]
        public DateTime Available { get; set; }

        [DataMemberAttribute]
        public string SequenceNo { get; set; }
    }
}

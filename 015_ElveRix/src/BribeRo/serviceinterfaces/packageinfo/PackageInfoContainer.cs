/*
 * Serializable holder that carries a package's raw bytes in Content.
 */
using System;

namespace BribeRo.serviceinterfaces.packageinfo
{
    [Serializable]
    public class PackageInfoContainer
    {
        public Byte[] Content { get; set; }
                
    }
}

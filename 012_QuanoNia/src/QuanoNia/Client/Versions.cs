/*
 * COM vector over an array of Version objects assigned through VVersions.
 */
using System;
using QuanoNia.COM;

namespace QuanoNia.Client
{
    public class Versions : QuanoNia.COM.IVector
    {
        private Version[] m_VVersions;

        public Version[] VVersions
        {
            get
            {
                return m_VVersions;
            }
            set
            {
                m_VVersions = value;
            }
        }
        public Int32 Count
        {
            get
            {
                // Throws until VVersions has been assigned, because the array starts as null.
                return m_VVersions.Length;
            }
        }

        public object GetAt(Int32 index)
        {
            // An index outside the array throws IndexOutOfRangeException.
            return m_VVersions[index];
        }
    }
}

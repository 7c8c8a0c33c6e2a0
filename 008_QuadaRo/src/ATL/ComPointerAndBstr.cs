/*
 * Wraps two 4-byte native handle slots. ComPointer hands copy and release to module helpers.
 * _bstr_t shares one data block between slots by reference counting.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct ComPointer
	{
		[SpecialName]
		public unsafe static void CopyFrom(ComPointer* ptr, ComPointer* other)
		{
			Module1.CopyComPointer(ptr, other);
		}

		[SpecialName]
		public unsafe static void Release(ComPointer* ptr)
		{
			Module1.ReleaseComPointer(ptr);
		}
	}
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct _bstr_t
{
	[SpecialName]
	public unsafe static void CopyFrom(_bstr_t* ptr, _bstr_t* String)
	{
		// A non-null source bumps the count at byte offset 8, so both slots own a reference; a
		// null source just copies null.
		int bstrData = *(int*)String;
		*(int*)ptr = bstrData;
		if (bstrData != 0)
		{
			Module1.InterlockedIncrement(bstrData + 8);
		}
	}

	[SpecialName]
	public unsafe static void Release(_bstr_t* ptr)
	{
		uint bstrData = (uint)(*(int*)ptr);
		if (bstrData != 0)
		{
			// The slot is zeroed after release, so a repeated Release on it does nothing.
			Module1.ReleaseBstrData(bstrData);
			*(int*)ptr = 0;
		}
	}
}

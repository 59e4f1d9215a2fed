// Stand-in for the native host program: its types as the bridge sees them. The bridge reads and
// writes their fields through raw offsets, so only the sizes are given here.
using System.Runtime.InteropServices;

namespace ATL
{
  /// <summary>
  /// A CString field: a 4-byte slot that holds a pointer to NUL-terminated UTF-8 text, or zero for
  /// the empty string. CStringT is the CString that fields are declared as; its text is read
  /// through the CSimpleStringT base it starts with.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct CSimpleStringT
  {
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct CStringT
  {
  }

  /// <summary>
  /// Seconds since 1970-01-01 00:00 as a 64-bit value, the date and time taken as they are.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct CTime
  {
  }
}

[StructLayout(LayoutKind.Sequential, Size = 80452)]
internal struct CEasyCashDoc
{
}

/// <summary>
/// +0 the file's path (CString), +24 the mode flags, bit 0 set when loading.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct CArchive
{
}

[StructLayout(LayoutKind.Sequential, Size = 52)]
internal struct CBuchung
{
}

[StructLayout(LayoutKind.Sequential, Size = 76)]
internal struct CDauerbuchung
{
}

internal struct HWND__
{
}

using System.Runtime.InteropServices;

/// <summary>
/// The host's document followed by the slot that holds the EngineHost pointer as a 32-bit int.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 80456)]
internal struct CEasyCashDocBridge
{
  [FieldOffset(80452)]
  public int m_pDoc;
}

/// <summary>
/// Three GCHandle slots of 32 bits: the engine document (sr), the map from native to managed
/// bookings (sq) and the list of mapped native pointers (sp).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct EngineHost
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct sr
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct sq
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct sp
{
}

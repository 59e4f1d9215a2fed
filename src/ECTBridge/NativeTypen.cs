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
/// Three gcroot slots: the engine document, the map from native to managed bookings and the list of
/// mapped native pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct EngineHost
{
}

/// <summary>
/// A GCHandle to a T, kept in native memory as a 32-bit int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct gcroot<T>
{
}

// Stand-in for the native host program: memory, CString, CTime, CArchive and the document base
// class that the bridge calls. Not the host itself; see ../shared/DESIGN.md.
using System;

internal static unsafe class NativerHost
{
  internal static sbyte* CStringText(ATL.ix* p) => throw new NotImplementedException();

  internal static int OnNewDocument(CEasyCashDoc* d) => throw new NotImplementedException();

  internal static void Serialize(CEasyCashDoc* d, CArchive* ar) => throw new NotImplementedException();

  internal static int OnSaveDocument(CEasyCashDoc* d, sbyte* pfad) => throw new NotImplementedException();
}

using System;
using ECTEngine;

namespace ECTBridge
{
  internal static class NativeBridge
  {
    internal static unsafe BuchungsDocument GetBuchungsDocument(int m_pDoc) => throw new NotImplementedException();

    internal static int FindeBuchungIndex(BuchungsDocument doc, Buchung b) => throw new NotImplementedException();

    internal static unsafe void DokumentGeaendert(CEasyCashDocBridge* pBridge) => throw new NotImplementedException();

    internal static unsafe int ECT_ShowBuchungBearbeitenDialog(void* pBridge, int idx, HWND__* hwnd) => throw new NotImplementedException();
  }
}

using System;
using System.Collections.Generic;
using ECTEngine;
using ECTViews.Journal;

namespace ECTBridge
{
  internal static class NativeBridge
  {
    internal static unsafe BuchungsDocument GetBuchungsDocument(int m_pDoc) => Module1.HoleDokument((EngineHost*) m_pDoc);

    internal static int FindeBuchungIndex(BuchungsDocument doc, Buchung b) => Module1.IndexVonBuchung(doc, b);

    /// <summary>
    /// Writes the engine into the native document and sets the document's modified flag.
    /// </summary>
    internal static unsafe void DokumentGeaendert(CEasyCashDocBridge* pBridge)
    {
      Module1.UebernehmeAusEngine(pBridge);
      NativerHost.SetzeGeaendert((CEasyCashDoc*) pBridge, 1);
    }

    /// <summary>
    /// Opens the host's booking dialog on the native booking that the pointer map gives for the
    /// engine's booking at idx. On OK the document is marked changed and the engine rebuilt; returns
    /// 1 then, else 0.
    /// </summary>
    internal static unsafe int ECT_ShowBuchungBearbeitenDialog(void* pBridge, int idx, HWND__* hwnd)
    {
      CEasyCashDocBridge* b = (CEasyCashDocBridge*) pBridge;
      EngineHost* host = (EngineHost*) b->m_pDoc;
      Buchung buchung = Module1.HoleDokument(host).Buchungen[idx];
      foreach (IntPtr pNative in Module1.HoleZeigerListe((gcroot<List<IntPtr>>*) ((nint) host + 8)))
      {
        if (Module1.FindeManaged(host, (CBuchung*) pNative) != buchung)
          continue;
        if (NativerHost.BuchungsDialog((CBuchung*) pNative, hwnd) == 0)
          return 0;
        NativerHost.SetzeGeaendert((CEasyCashDoc*) b, 1);
        Module1.UebernehmeInEngine(b);
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Embeds a journal for the bridge document and wires a new journal handler to its requests.
    /// </summary>
    internal static unsafe JournalAnsicht BetteJournalEin(CEasyCashDocBridge* pBridge, HWND__* hwnd)
    {
      JournalAnsicht journal = JournalEmbed.Einbetten(Module1.GetEngine(pBridge));
      global::JournalEventHandler handler = new global::JournalEventHandler();
      handler.m_pBridge = new IntPtr(pBridge);
      handler.m_hwnd = new IntPtr(hwnd);
      journal.BuchungBearbeiten += handler.OnBearbeiten;
      journal.BuchungKopieren += handler.OnKopieren;
      journal.BuchungKopierenMitNeuerBelegnummer += handler.OnKopierenMitNeuerBelegnummer;
      return journal;
    }
  }
}

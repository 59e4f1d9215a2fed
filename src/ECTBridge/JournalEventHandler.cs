/*
 * Turns journal actions on a booking (edit, copy, and copy with a fresh receipt number) into calls
 * on the native document bridge. Each handler casts the stored bridge pointer and window handle to
 * native pointers and gets the managed booking document through NativeBridge. The copy handlers
 * append a clone and mark the document changed before opening the native edit dialog at that
 * booking's list position. The open journal view is then refreshed. m_pBridge and m_hwnd must be
 * set before a handler runs, and a null bridge makes every handler return without effect.
 */
namespace ECTBridge
{
  internal class JournalEventHandler
  {
    public System.IntPtr m_pBridge;
    public System.IntPtr m_hwnd;
    public unsafe void OnBearbeiten (ECTEngine.Buchung b)
    {
      CEasyCashDocBridge* ptr_doc = (CEasyCashDocBridge*)m_pBridge.ToPointer();
      System.Int32 idx;
      HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
      if (ptr_doc != null)
      {
        // IndexOf finds the booking by list equality, and a result of -1 means it is not in the
        // document, so no dialog opens.
        idx = ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc).Buchungen.IndexOf(b);
        if (idx >= 0)
        {
          ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent);
          ECTViews.Journal.JournalHost.AktualisiereOffenesJournal(null);
        }
        // Keeps this instance reachable until the native calls that use pointers taken from its
        // fields have returned.
        System.GC.KeepAlive(this);
      }
      else
      {
        System.GC.KeepAlive(this);
      }
    }
    public unsafe void OnKopieren (ECTEngine.Buchung b)
    {
      CEasyCashDocBridge* ptr_doc = (CEasyCashDocBridge*)m_pBridge.ToPointer();
      ECTEngine.Buchung buchungNeu;
      ECTEngine.BuchungsDocument doc;
      System.Int32 idx;
      HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
      if (ptr_doc != null)
      {
        doc = ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc);
        buchungNeu = b.Clone();
        doc.Buchungen.Add(buchungNeu);
        // The dialog addresses bookings by index, so the clone's position is looked up after it is
        // appended.
        idx = doc.Buchungen.IndexOf(buchungNeu);
        ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
        ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent);
        ECTViews.Journal.JournalHost.AktualisiereOffenesJournal(null);
        System.GC.KeepAlive(this);
      }
      else
      {
        System.GC.KeepAlive(this);
      }
    }
    public unsafe void OnKopierenMitNeuerBelegnummer (ECTEngine.Buchung b)
    {
      ECTEngine.Buchung buchungNeu;
      ECTEngine.BuchungsDocument doc;
      CEasyCashDocBridge* ptr_doc = (CEasyCashDocBridge*)m_pBridge.ToPointer();
      System.String belegnr;
      System.Int32 idx;
      HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
      if (ptr_doc != null)
      {
        doc = ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc);
        buchungNeu = b.Clone();
        if (buchungNeu.Art == ECTEngine.Buchungsart.Einnahme)
        {
          // Only income uses the income counter, and every other booking type falls through to the
          // expense counter.
          belegnr = doc.LaufendeBelegnrEinnahmen.ToString();
        }
        else
        {
          belegnr = doc.LaufendeBelegnrAusgaben.ToString();
        }
        buchungNeu.Belegnummer = belegnr;
        doc.Buchungen.Add(buchungNeu);
        idx = doc.Buchungen.IndexOf(buchungNeu);
        ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
        ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent);
        ECTViews.Journal.JournalHost.AktualisiereOffenesJournal(null);
        System.GC.KeepAlive(this);
      }
      else
      {
        System.GC.KeepAlive(this);
      }
    }
    public JournalEventHandler ()
    {
    }
  }
}

/// <summary>
/// Handles edit, copy and copy-with-new-receipt-number actions from the journal by driving the
/// native edit dialog through the bridge in m_pBridge and the parent window in m_hwnd. Both fields
/// must be set first, and a null bridge or a null booking makes a handler return without effect.
/// Copies get a new Guid, are appended, and the document is marked changed before the dialog opens.
/// If the dialog returns zero, the copy is found with FindeBuchungIndex, removed, and the document
/// is marked changed again. A nonzero result refreshes all embedded journals.
/// </summary>
internal class JournalEventHandler
{
  public System.IntPtr m_pBridge;
  public System.IntPtr m_hwnd;
  public unsafe void OnBearbeiten (ECTEngine.Buchung b)
  {
    CEasyCashDocBridge* ptr_doc = (CEasyCashDocBridge*)m_pBridge.ToPointer();
    System.Int32 idx;
    HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
    if ((ptr_doc != null) && (b != null))
    {
      // FindeBuchungIndex resolves the position, and a negative result skips the dialog.
      idx = ECTBridge.NativeBridge.FindeBuchungIndex(ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc), b);
      if (idx >= 0)
      {
        // Only a nonzero dialog result refreshes the views, and zero leaves them as they are.
        if (ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent) != 0)
        {
          ECTViews.Journal.JournalEmbed.AktualisiereAlle(null);
        }
      }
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
    System.Int32 idx2;
    System.Int32 idx;
    HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
    if ((ptr_doc != null) && (b != null))
    {
      doc = ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc);
      buchungNeu = b.Clone();
      // Gives the copy its own Uuid instead of the one cloned from the original.
      buchungNeu.Uuid = System.Guid.NewGuid();
      doc.Buchungen.Add(buchungNeu);
      idx = doc.Buchungen.IndexOf(buchungNeu);
      ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
      if (ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent) != 0)
      {
        ECTViews.Journal.JournalEmbed.AktualisiereAlle(null);
      }
      else
      {
        // The copy is looked up again rather than reusing idx, since the list may have changed
        // while the dialog was open.
        idx2 = ECTBridge.NativeBridge.FindeBuchungIndex(doc, buchungNeu);
        if (idx2 >= 0)
        {
          doc.Buchungen.RemoveAt(idx2);
        }
        ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
      }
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
    System.Int32 idx2;
    System.String belegnr;
    System.Int32 idx;
    HWND__* hWndParent = (HWND__*)m_hwnd.ToPointer();
    if ((ptr_doc != null) && (b != null))
    {
      doc = ECTBridge.NativeBridge.GetBuchungsDocument(ptr_doc->m_pDoc);
      buchungNeu = b.Clone();
      buchungNeu.Uuid = System.Guid.NewGuid();
      if (buchungNeu.Art == ECTEngine.Buchungsart.Einnahme)
      {
        belegnr = doc.LaufendeBelegnrEinnahmen.ToString();
      }
      else
      {
        belegnr = doc.LaufendeBelegnrAusgaben.ToString();
      }
      // The receipt number is the counter's current value as text, so 42 becomes "42", and the
      // counter itself is not advanced here.
      buchungNeu.Belegnummer = belegnr;
      doc.Buchungen.Add(buchungNeu);
      idx = doc.Buchungen.IndexOf(buchungNeu);
      ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
      if (ECTBridge.NativeBridge.ECT_ShowBuchungBearbeitenDialog((void*)ptr_doc, idx, hWndParent) != 0)
      {
        ECTViews.Journal.JournalEmbed.AktualisiereAlle(null);
      }
      else
      {
        idx2 = ECTBridge.NativeBridge.FindeBuchungIndex(doc, buchungNeu);
        if (idx2 >= 0)
        {
          doc.Buchungen.RemoveAt(idx2);
        }
        // The document is flagged again because removing the copy changed the list a second time.
        ECTBridge.NativeBridge.DokumentGeaendert(ptr_doc);
      }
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

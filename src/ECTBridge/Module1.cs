/*
 * Bridges a native document object and a managed BuchungsDocument engine by reading and writing
 * native structures at fixed byte offsets, with pointers held as 32-bit words. Native Buchung and
 * Dauerbuchung nodes form singly linked lists chained through a link word inside each node. The
 * converters walk these lists into managed lists and also build new chains from managed lists. An
 * EngineHost holds three GCHandle slots for the engine document, a native-address-to-Buchung
 * dictionary and a pointer list, and these slots are created, set, read and freed by the
 * Allokiere, Setze, Hole and Freigeben helpers. Document callbacks let the native base class act
 * first and then refill the engine, while the remaining functions expose settings, balances and a
 * self-test to native callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ECTEngine;

namespace ECTBridge
{
  internal static partial class Module1
  {
    /// <summary>
    /// Every caller here copies the returned text into a new managed string immediately and keeps
    /// no pointer into the native buffer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe sbyte* CStringText(ATL.CSimpleStringT* cs) => NativerHost.CStringText(cs);

    /// <summary>
    /// OnNewDocument treats a zero result from this base-class call as failure and stops there.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int BasisOnNewDocument(CEasyCashDoc* doc) => NativerHost.OnNewDocument(doc);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void BasisSerialize(CEasyCashDoc* doc, CArchive* ar) => NativerHost.Serialize(doc, ar);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int BasisOnSaveDocument(CEasyCashDoc* doc, sbyte* lpszPathName) => NativerHost.OnSaveDocument(doc, lpszPathName);

    /// <summary>
    /// Reads the native string through its CSimpleStringT base view and copies the text.
    /// </summary>
    internal static unsafe string StringAusCString(ATL.CStringT* cs) => new string(Module1.CStringText((ATL.CSimpleStringT*) cs));

    /// <summary>
    /// Builds the time in the caller-supplied storage b and returns that same pointer, so it can be
    /// handed straight to a native call. Sub-second parts of dt are dropped, so 10:20:30.750
    /// becomes 10:20:30.
    /// </summary>
    internal static unsafe ATL.CTime* ZuCTime(ATL.CTime* b, DateTime dt)
    {
      Module1.KonstruiereCTime(b, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, -1);
      return b;
    }

    /// <summary>
    /// Copies one native standing-order node into a new Dauerbuchung, or returns null for a null
    /// pointer. The word at offset 56 is the list link used by ListeAusNativ and is not copied. The
    /// text at offset 64 is parsed from pipe format rather than kept as a raw string.
    /// </summary>
    internal static unsafe Dauerbuchung ZuManaged(CDauerbuchung* pNative)
    {
      if (pNative == null)
        return null;
      Dauerbuchung dauerbuchung = new Dauerbuchung();
      // The two 32-bit words at offsets 4 and 8 are passed to Betrag.AusCent in that order.
      Betrag betrag = Betrag.AusCent(*(int*) ((nint) pNative + 4), *(int*) ((nint) pNative + 8));
      dauerbuchung.BruttoBetrag = betrag;
      dauerbuchung.Art = (Buchungsart) (*(int*) ((nint) pNative + 16));
      string beschreibung = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 12)));
      dauerbuchung.Beschreibung = beschreibung;
      dauerbuchung.Intervall = (Intervall) (*(int*) ((nint) pNative + 20));
      DateTime vonDatum = Module1.ZuDateTime((ATL.CTime*) ((nint) pNative + 24));
      dauerbuchung.VonDatum = vonDatum;
      DateTime bisDatum = Module1.ZuDateTime((ATL.CTime*) ((nint) pNative + 32));
      dauerbuchung.BisDatum = bisDatum;
      dauerbuchung.Buchungstag = *(int*) ((nint) pNative + 40);
      DateTime ausgefuehrtBis = Module1.ZuDateTime((ATL.CTime*) ((nint) pNative + 44));
      dauerbuchung.AusgefuehrtBis = ausgefuehrtBis;
      string konto = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 52)));
      dauerbuchung.Konto = konto;
      string belegnummer = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 60)));
      dauerbuchung.Belegnummer = belegnummer;
      string bestandskonto = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 68)));
      dauerbuchung.Bestandskonto = bestandskonto;
      string betrieb = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 72)));
      dauerbuchung.Betrieb = betrieb;
      string erweiterungen = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) pNative + 64)));
      dauerbuchung.Erweiterungen = ErweiterungStore.AusPipeFormat(erweiterungen);
      return dauerbuchung;
    }

    /// <summary>
    /// Appends each node to ziel and tags every one with the given art. ziel is not cleared first,
    /// and a null head leaves it unchanged.
    /// </summary>
    internal static unsafe void ListeAusNativ(CBuchung* pHead, Buchungsart art, List<Buchung> ziel)
    {
      CBuchung* buchung = pHead;
      if (pHead == null)
        return;
      do
      {
        ziel.Add(Module1.ZuManaged(buchung, art));
        // The 32-bit word at offset 36 links to the next node, and a zero word ends the walk.
        buchung = (CBuchung*) *(int*) ((nint) buchung + 36);
      }
      while (buchung != null);
    }

    internal static unsafe void ListeAusNativ(CDauerbuchung* pHead, List<Dauerbuchung> ziel)
    {
      CDauerbuchung* dauerbuchung = pHead;
      if (pHead == null)
        return;
      do
      {
        ziel.Add(Module1.ZuManaged(dauerbuchung));
        // Standing-order nodes keep their link word at offset 56 instead of 36.
        dauerbuchung = (CDauerbuchung*) *(int*) ((nint) dauerbuchung + 56);
      }
      while (dauerbuchung != null);
    }

    /// <summary>
    /// Converts each booking with ZuNativ and chains the nodes in enumeration order by writing each
    /// new node's address into the previous node's link word at offset 36. Returns the first node,
    /// or null for an empty sequence. Only the links between nodes are written here, so the last
    /// node's link stays as ZuNativ left it.
    /// </summary>
    internal static unsafe CBuchung* ListeZuNativ(IEnumerable<Buchung> quelle)
    {
      CBuchung* kopf = null;
      CBuchung* letzte = null;
      using (IEnumerator<Buchung> enumerator = quelle.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CBuchung* knoten = Module1.ZuNativ(enumerator.Current);
          if (kopf == null)
          {
            kopf = knoten;
            letzte = knoten;
          }
          else
          {
            *(int*) ((nint) letzte + 36) = (int) knoten;
            letzte = knoten;
          }
        }
      }
      return kopf;
    }

    /// <summary>
    /// Performs the same chaining for standing orders, using the link word at offset 56.
    /// </summary>
    internal static unsafe CDauerbuchung* ListeZuNativ(List<Dauerbuchung> quelle)
    {
      CDauerbuchung* kopf = null;
      CDauerbuchung* letzte = null;
      List<Dauerbuchung>.Enumerator enumerator = quelle.GetEnumerator();
      if (enumerator.MoveNext())
      {
        do
        {
          CDauerbuchung* knoten = Module1.ZuNativ(enumerator.Current);
          if (kopf == null)
          {
            kopf = knoten;
            letzte = knoten;
          }
          else
          {
            *(int*) ((nint) letzte + 56) = (int) knoten;
            letzte = knoten;
          }
        }
        while (enumerator.MoveNext());
      }
      return kopf;
    }

    /// <summary>
    /// The engine document handle sits in the first slot of the EngineHost, so the host pointer
    /// itself is read as that gcroot. The dictionary and pointer-list slots follow at offsets 4 and
    /// 8.
    /// </summary>
    internal static unsafe BuchungsDocument HoleDokument(EngineHost* b) => Module1.HoleEngineDokument((gcroot<BuchungsDocument>*) b);

    /// <summary>
    /// Empties both the address-to-booking dictionary and the pointer list, so that a rebuild holds
    /// no addresses from an earlier state.
    /// </summary>
    internal static unsafe void LeereZuordnung(EngineHost* b)
    {
      Module1.HoleZuordnung((gcroot<Dictionary<IntPtr, Buchung>>*) ((nint) b + 4)).Clear();
      Module1.HoleZeigerListe((gcroot<List<IntPtr>>*) ((nint) b + 8)).Clear();
    }

    /// <summary>
    /// The dictionary indexer overwrites any entry for the same address, but the pointer list
    /// appends every time. Registering one address twice therefore leaves a duplicate in the list.
    /// </summary>
    internal static unsafe void Zuordne(EngineHost* b, CBuchung* pNative, Buchung managed)
    {
      IntPtr key = new IntPtr((void*) pNative);
      Module1.HoleZuordnungZumSchreiben((gcroot<Dictionary<IntPtr, Buchung>>*) ((nint) b + 4))[key] = managed;
      Module1.HoleZeigerListe((gcroot<List<IntPtr>>*) ((nint) b + 8)).Add(key);
    }

    /// <summary>
    /// m_pDoc points at an EngineHost whose first slot is the document handle.
    /// </summary>
    internal static unsafe BuchungsDocument GetEngine(CEasyCashDocBridge* pBridge)
    {
      return Module1.HoleEngineDokument((gcroot<BuchungsDocument>*) pBridge->m_pDoc);
    }

    /// <summary>
    /// Bit 0 of the archive mode flags is the MFC load flag. When storing, UebernehmeAusEngine runs before the base
    /// class writes the native data. When loading, the engine is rebuilt only after the base class
    /// has filled the native fields it reads.
    /// </summary>
    internal static unsafe void Serialize(CEasyCashDocBridge* b, CArchive* ar)
    {
      if ((*(int*) ((nint) ar + 24) & 1) == 0)
        Module1.UebernehmeAusEngine(b);
      Module1.BasisSerialize((CEasyCashDoc*) b, ar);
      if ((*(int*) ((nint) ar + 24) & 1) == 0)
        return;
      Module1.UebernehmeInEngine(b);
    }

    /// <summary>
    /// Returns 0 and leaves the engine untouched if the native base fails. Otherwise it fills the
    /// engine from the freshly initialised native document and returns 1.
    /// </summary>
    internal static unsafe int OnNewDocument(CEasyCashDocBridge* b)
    {
      if (Module1.BasisOnNewDocument((CEasyCashDoc*) b) == 0)
        return 0;
      Module1.UebernehmeInEngine(b);
      return 1;
    }

    internal static unsafe int OnSaveDocument(CEasyCashDocBridge* b, sbyte* lpszPathName) => Module1.BasisOnSaveDocument((CEasyCashDoc*) b, lpszPathName);

    /// <summary>
    /// Clears the managed lists and the address mapping first, so nothing from a previous state
    /// survives. It then walks the income and expense lists and registers every booking with
    /// Zuordne, and converts standing orders without mapping them. The scalar fields are copied
    /// last, and Sort runs at the end.
    /// </summary>
    internal static unsafe void UebernehmeInEngine(CEasyCashDocBridge* b)
    {
      EngineHost* host = (EngineHost*) b->m_pDoc;
      BuchungsDocument buchungsDocument = Module1.HoleEngineDokument((gcroot<BuchungsDocument>*) host);
      buchungsDocument.Buchungen.Clear();
      buchungsDocument.Dauerbuchungen.Clear();
      Module1.LeereZuordnung(host);
      // The income list head is at offset 216 of the bridge object and the expense head at offset
      // 220, and both lists are walked through the link word at offset 36.
      CBuchung* einnahme = (CBuchung*) *(int*) ((nint) b + 216);
      if (einnahme != null)
      {
        do
        {
          Buchung managed = Module1.ZuManaged(einnahme, Buchungsart.Einnahme);
          buchungsDocument.Buchungen.Add(managed);
          // Mapping by native address lets FindManagedFor later resolve a native node to this
          // managed object.
          Module1.Zuordne(host, einnahme, managed);
          einnahme = (CBuchung*) *(int*) ((nint) einnahme + 36);
        }
        while (einnahme != null);
      }
      CBuchung* ausgabe = (CBuchung*) *(int*) ((nint) b + 220);
      if (ausgabe != null)
      {
        do
        {
          Buchung managed = Module1.ZuManaged(ausgabe, Buchungsart.Ausgabe);
          buchungsDocument.Buchungen.Add(managed);
          Module1.Zuordne(host, ausgabe, managed);
          ausgabe = (CBuchung*) *(int*) ((nint) ausgabe + 36);
        }
        while (ausgabe != null);
      }
      List<Dauerbuchung> dauerbuchungen = buchungsDocument.Dauerbuchungen;
      Module1.ListeAusNativ((CDauerbuchung*) *(int*) ((nint) b + 228), dauerbuchungen);
      buchungsDocument.Buchungszaehler = *(int*) ((nint) b + 224);
      buchungsDocument.LaufendeBelegnrEinnahmen = *(int*) ((nint) b + 232);
      buchungsDocument.LaufendeBelegnrAusgaben = *(int*) ((nint) b + 236);
      buchungsDocument.LaufendeBelegnrBank = *(int*) ((nint) b + 264);
      buchungsDocument.LaufendeBelegnrKasse = *(int*) ((nint) b + 268);
      buchungsDocument.Jahr = *(int*) ((nint) b + 240);
      string waehrung = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) b + 244)));
      buchungsDocument.Waehrung = waehrung;
      string urspruenglicheWaehrung = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) b + 248)));
      buchungsDocument.UrspruenglicheWaehrung = urspruenglicheWaehrung;
      buchungsDocument.GlobaleAfaGenauigkeit = (AfaGenauigkeit) (*(int*) ((nint) b + 252));
      buchungsDocument.DokumentVersion = *(int*) ((nint) b + 260);
      buchungsDocument.BackupNachfrageIntervallTage = *(int*) ((nint) b + 80440);
      DateTime backupNachfrageTermin = Module1.ZuDateTime((ATL.CTime*) ((nint) b + 80444));
      buchungsDocument.BackupNachfrageTermin = backupNachfrageTermin;
      string erweiterungen = new string(Module1.CStringText((ATL.CSimpleStringT*) ((nint) b + 256)));
      buchungsDocument.Erweiterungen = ErweiterungStore.AusPipeFormat(erweiterungen);
      // Sorting happens after the mapping is built. The keys are native addresses, so reordering
      // Buchungen leaves the mapping valid, but list positions no longer follow native list order.
      buchungsDocument.Sort();
    }

    /// <summary>
    /// The gcroot slot stores a GCHandle as a 32-bit integer, which is turned back into a handle
    /// here and its target cast. The target is null until a Setze call stores a list.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe List<IntPtr> HoleZeigerListe(gcroot<List<IntPtr>>* b)
    {
      return (List<IntPtr>) GCHandle.FromIntPtr(new IntPtr(*(int*) b)).Target;
    }

    /// <summary>
    /// Replaces the target of the handle already in the slot, so AllokiereZeigerListe must have
    /// filled the slot first. A zero slot is not a valid handle, and GCHandle.FromIntPtr throws on
    /// it.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe gcroot<List<IntPtr>>* SetzeZeigerListe(gcroot<List<IntPtr>>* b, List<IntPtr> t)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Target = t;
      return b;
    }

    /// <summary>
    /// Frees the handle and writes zero into the slot, so each Allokiere is paired with exactly one
    /// Freigeben, and Hole or Setze must not follow it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreigebenZeigerListe(gcroot<List<IntPtr>>* b)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Free();
      *(int*) b = 0;
    }

    /// <summary>
    /// Allocates a handle with a null target and stores it as a 32-bit value in the slot. A Setze
    /// call must follow before Hole returns anything usable.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot<List<IntPtr>>* AllokiereZeigerListe(gcroot<List<IntPtr>>* b)
    {
      IntPtr handle = (IntPtr) GCHandle.Alloc(null);
      *(int*) b = (int) handle.ToPointer();
      return b;
    }

    [SecuritySafeCritical]
    internal static unsafe Dictionary<IntPtr, Buchung> HoleZuordnung(gcroot<Dictionary<IntPtr, Buchung>>* b)
    {
      return (Dictionary<IntPtr, Buchung>) GCHandle.FromIntPtr(new IntPtr(*(int*) b)).Target;
    }

    /// <summary>
    /// Returns the same dictionary object as HoleZuordnung and is the variant Zuordne uses when
    /// adding entries.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Dictionary<IntPtr, Buchung> HoleZuordnungZumSchreiben(gcroot<Dictionary<IntPtr, Buchung>>* b)
    {
      return (Dictionary<IntPtr, Buchung>) GCHandle.FromIntPtr(new IntPtr(*(int*) b)).Target;
    }

    /// <summary>
    /// The Setze, Freigeben and Allokiere functions for the dictionary slot follow the same handle
    /// lifecycle as the pointer-list functions.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot<Dictionary<IntPtr, Buchung>>* SetzeZuordnung(gcroot<Dictionary<IntPtr, Buchung>>* b, Dictionary<IntPtr, Buchung> t)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Target = t;
      return b;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreigebenZuordnung(gcroot<Dictionary<IntPtr, Buchung>>* b)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Free();
      *(int*) b = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot<Dictionary<IntPtr, Buchung>>* AllokiereZuordnung(gcroot<Dictionary<IntPtr, Buchung>>* b)
    {
      IntPtr handle = (IntPtr) GCHandle.Alloc(null);
      *(int*) b = (int) handle.ToPointer();
      return b;
    }

    /// <summary>
    /// The engine-document slot uses the same handle lifecycle, and the Allokiere, Setze and
    /// Freigeben functions below follow the rules of the pointer-list ones.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe BuchungsDocument HoleEngineDokument(gcroot<BuchungsDocument>* b)
    {
      return (BuchungsDocument) GCHandle.FromIntPtr(new IntPtr(*(int*) b)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot<BuchungsDocument>* SetzeEngineDokument(gcroot<BuchungsDocument>* b, BuchungsDocument t)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Target = t;
      return b;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreigebenEngineDokument(gcroot<BuchungsDocument>* b)
    {
      GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*) b));
      handle.Free();
      *(int*) b = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot<BuchungsDocument>* AllokiereEngineDokument(gcroot<BuchungsDocument>* b)
    {
      IntPtr handle = (IntPtr) GCHandle.Alloc(null);
      *(int*) b = (int) handle.ToPointer();
      return b;
    }

    /// <summary>
    /// Returns 0 when every check passes and a code from 1 to 5 for the first failed check. It
    /// returns -1 if any check throws.
    /// </summary>
    internal static int ECT_BridgeSelfTest()
    {
      try
      {
        // A gross of 11900 cents with 19000 as the second argument must give InCent 11900 and net
        // 10000 cents.
        Betrag betrag = Betrag.AusCent(11900, 19000);
        if (betrag.InCent != 11900)
          return 1;
        if (betrag.NettoInCent != 10000L)
          return 2;
        // Expects Key1 under TestDLL to return Wert1, and expects that writing the store back out
        // still contains Key1=Wert1.
        ErweiterungStore erweiterungStore = ErweiterungStore.AusPipeFormat("TestDLL|Key1=Wert1|Key2=Wert2||");
        string erwartet = "Wert1";
        if (erweiterungStore.Hole("TestDLL", "Key1", "") != erwartet)
          return 3;
        if (!erweiterungStore.ZuPipeFormat().Contains("Key1=Wert1"))
          return 4;
        BuchungsDocument buchungsDocument = new BuchungsDocument();
        buchungsDocument.Jahr = 2024;
        Buchung buchung = new Buchung();
        buchung.Art = Buchungsart.Einnahme;
        Betrag bruttoBetrag = Betrag.AusCent(119000, 19000);
        buchung.BruttoBetrag = bruttoBetrag;
        DateTime dateTime = new DateTime(2024, 3, 15);
        buchung.Datum = dateTime;
        buchung.Konto = "Erlöse";
        buchungsDocument.Buchungen.Add(buchung);
        // One income of 119000 cents in 2024 must yield an income sum of 119000 for the arguments
        // 0 and an empty string.
        if (buchungsDocument.EinnahmenSumme(0, "") != 119000L)
          return 5;
        return 0;
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// A null pointer yields an empty string rather than throwing.
    /// </summary>
    internal static unsafe string StringAusAnsi(sbyte* psz) => psz == null ? string.Empty : new string(psz);

    /// <summary>
    /// Searches by reference first. If the object is not in the list, for example a copy, it falls
    /// back to the first booking with the same Uuid. Returns -1 for null arguments or no match.
    /// </summary>
    internal static int IndexVonBuchung(BuchungsDocument eng, Buchung b)
    {
      if (eng == null || b == null)
        return -1;
      int index = eng.Buchungen.IndexOf(b);
      if (index >= 0)
        return index;
      int i = 0;
      if (i < eng.Buchungen.Count)
      {
        do
        {
          Guid uuid = b.Uuid;
          if (eng.Buchungen[i].Uuid == uuid)
            return i;
          ++i;
        }
        while (i < eng.Buchungen.Count);
      }
      return -1;
    }

    /// <summary>
    /// Returns null for any address not registered by Zuordne since the last LeereZuordnung.
    /// </summary>
    internal static unsafe Buchung FindeManaged(EngineHost* b, CBuchung* pNative)
    {
      IntPtr key = new IntPtr((void*) pNative);
      Buchung managed = null;
      Dictionary<IntPtr, Buchung> zuordnung = Module1.HoleZuordnung((gcroot<Dictionary<IntPtr, Buchung>>*) ((nint) b + 4));
      return zuordnung.TryGetValue(key, out managed) ? managed : null;
    }

    /// <summary>
    /// A null bridge, a null node or a zero m_pDoc all give null before the dictionary is touched.
    /// </summary>
    internal static unsafe Buchung FindManagedFor(CEasyCashDocBridge* pBridge, CBuchung* pNative)
    {
      if (pBridge != null && pNative != null)
      {
        uint host = (uint) pBridge->m_pDoc;
        if (host != 0U)
          return Module1.FindeManaged((EngineHost*) host, pNative);
      }
      return null;
    }

    /// <summary>
    /// Null entries become empty strings, so the result has nCount items. A count of zero or less
    /// gives an empty list.
    /// </summary>
    internal static unsafe List<string> StringListe(sbyte** pArray, int nCount)
    {
      int index = 0;
      List<string> stringList = new List<string>();
      if (0 < nCount)
      {
        do
        {
          sbyte* text = pArray[index];
          if (text != null)
            stringList.Add(new string(text));
          else
            stringList.Add(string.Empty);
          ++index;
        }
        while (index < nCount);
      }
      return stringList;
    }

    /// <summary>
    /// A null array yields nCount zeros instead of failing, and a count of zero or less gives an
    /// empty list.
    /// </summary>
    internal static unsafe List<int> IntListe(int* pArray, int nCount)
    {
      int index = 0;
      List<int> intList = new List<int>();
      if (0 < nCount)
      {
        do
        {
          int wert = 0;
          if (pArray != null)
            wert = pArray[index];
          intList.Add(wert);
          ++index;
        }
        while (index < nCount);
      }
      return intList;
    }

    internal static unsafe int ECT_HoleEinstellungInt(sbyte* key, int defaultValue)
    {
      return Einstellungen.HoleInt(new string(key), defaultValue);
    }

    /// <summary>
    /// Any nonzero defaultValue counts as true, and the result goes back to native code as 1 or 0.
    /// </summary>
    internal static unsafe int ECT_HoleEinstellungBool(sbyte* key, int defaultValue)
    {
      bool standardwert = defaultValue != 0;
      return !Einstellungen.HoleBool(new string(key), standardwert) ? 0 : 1;
    }

    /// <summary>
    /// A null key is ignored and nothing is stored.
    /// </summary>
    internal static unsafe void ECT_SpeichereEinstellungInt(sbyte* key, int value)
    {
      if (key == null)
        return;
      Einstellungen.Speichere(new string(key), value);
    }

    internal static unsafe void ECT_SpeichereEinstellungBool(sbyte* key, int value)
    {
      if (key == null)
        return;
      bool wert = value != 0;
      Einstellungen.Speichere(new string(key), wert);
    }

    internal static int ECT_AnzahlEinnahmenKonten() => Einstellungen.EinnahmenKonten.Count;

    internal static int ECT_AnzahlAusgabenKonten() => Einstellungen.AusgabenKonten.Count;

    internal static int ECT_AnzahlBetriebe() => Einstellungen.Betriebe.Count;

    internal static int ECT_AnzahlBestandskonten() => Einstellungen.Bestandskonten.Count;

    /// <summary>
    /// Writes the balance for one account and year into centOut as whole cents and returns 1. It
    /// returns 0 for a null out pointer, an index out of range, a null account or a year without a
    /// balance. In every one of those cases except the null pointer, centOut is left at 0.
    /// </summary>
    internal static unsafe int ECT_HoleBestandskontoSaldo(int index, int jahr, int* centOut)
    {
      if (centOut == null)
        return 0;
      *centOut = 0;
      IReadOnlyList<Bestandskonto> bestandskonten = Einstellungen.Bestandskonten;
      if (index < 0 || index >= bestandskonten.Count)
        return 0;
      Bestandskonto bestandskonto = bestandskonten[index];
      if (bestandskonto == null)
        return 0;
      IReadOnlyDictionary<int, decimal> saldo = bestandskonto.Saldo;
      if (!saldo.ContainsKey(jahr))
        return 0;
      decimal betrag = saldo[jahr];
      *centOut = (int) (double) Math.Round(betrag * 100m, MidpointRounding.AwayFromZero);
      return 1;
    }
  }
}

/*
 * Converts between the native host's document and booking nodes and the managed ECTEngine objects
 * by reading and writing fields at fixed byte offsets in native memory. ZuManaged and the ZuNativ
 * overloads translate single bookings. UebernehmeAusEngine writes the whole engine document into
 * the bridge document and rebuilds the map from native node pointers to managed bookings.
 * ErzeugeBridge creates the EngineHost whose three handles the other calls reach through m_pDoc,
 * and GebeFrei releases them, so it has to come last. Pointers fit the 32-bit slots because
 * NativerHost.Allokiere hands out memory below 2 GiB.
 */
using System;
using System.Collections.Generic;
using ECTEngine;

namespace ECTBridge
{
  internal static partial class Module1
  {
    internal static unsafe void KonstruiereCTime(ATL.CTime* b, int jahr, int monat, int tag, int stunde, int minute, int sekunde, int sommerzeit)
    {
      // NativerHost.KonstruiereCTime ignores the sommerzeit flag, so the stored seconds are the
      // given wall-clock time with no zone or DST shift.
      NativerHost.KonstruiereCTime(b, jahr, monat, tag, stunde, minute, sekunde, sommerzeit);
    }

    /// <summary>
    /// Reads the 64-bit seconds back without any zone conversion, so 86400 becomes 1970-01-02 00:00
    /// with an unspecified Kind.
    /// </summary>
    internal static unsafe DateTime ZuDateTime(ATL.CTime* b) => new DateTime(1970, 1, 1).AddSeconds(NativerHost.GetTime(b));

    /// <summary>
    /// A native booking without a Uuid gets the new booking's Uuid written back, so it keeps it
    /// across engine rebuilds.
    /// </summary>
    internal static unsafe Buchung ZuManaged(CBuchung* pNative, Buchungsart art)
    {
      // Offsets follow the CBuchung layout: +36 holds the next-node link, which is not read here.
      Buchung buchung = new Buchung();
      buchung.Art = art;
      // The tax rate is scaled by 1000, so cent 1190 with 19000 gives 11.90 gross at 19 %.
      buchung.BruttoBetrag = Betrag.AusCent(*(int*) ((nint) pNative + 4), *(int*) ((nint) pNative + 8));
      buchung.Beschreibung = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 12));
      buchung.Datum = Module1.ZuDateTime((ATL.CTime*) ((nint) pNative + 16));
      buchung.Konto = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 24));
      buchung.Belegnummer = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 28));
      // An empty native string gives an empty store.
      buchung.Erweiterungen = ErweiterungStore.AusPipeFormat(Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 32)));
      buchung.Bestandskonto = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 40));
      buchung.Betrieb = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 44));
      string uuid = Module1.StringAusCString((ATL.CStringT*) ((nint) pNative + 48));
      // The file format does not save the Uuid at +48, so each freshly loaded node takes this
      // branch once. A non-empty value that is not a Guid makes the Guid constructor throw.
      if (uuid.Length == 0)
        NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 48), buchung.Uuid.ToString());
      else
        buchung.Uuid = new Guid(uuid);
      return buchung;
    }

    internal static unsafe CBuchung* ZuNativ(Buchung b)
    {
      // The block comes zeroed, so offset 0 and the next link at +36 stay zero here.
      CBuchung* pNative = (CBuchung*) NativerHost.Allokiere(sizeof(CBuchung));
      *(int*) ((nint) pNative + 4) = (int) b.BruttoBetrag.InCent;
      *(int*) ((nint) pNative + 8) = b.BruttoBetrag.MwStSatz;
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 12), b.Beschreibung);
      Module1.ZuCTime((ATL.CTime*) ((nint) pNative + 16), b.Datum);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 24), b.Konto);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 28), b.Belegnummer);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 32), b.Erweiterungen.ZuPipeFormat());
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 40), b.Bestandskonto);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 44), b.Betrieb);
      // Writing the Uuid lets a later ZuManaged parse it back, which keeps the booking's identity
      // across rebuilds.
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 48), b.Uuid.ToString());
      return pNative;
    }

    /// <summary>
    /// The reverse of ZuManaged.
    /// </summary>
    internal static unsafe CDauerbuchung* ZuNativ(Dauerbuchung b)
    {
      // No Uuid slot exists here, and the next link at +56 is left zero.
      CDauerbuchung* pNative = (CDauerbuchung*) NativerHost.Allokiere(sizeof(CDauerbuchung));
      *(int*) ((nint) pNative + 4) = (int) b.BruttoBetrag.InCent;
      *(int*) ((nint) pNative + 8) = b.BruttoBetrag.MwStSatz;
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 12), b.Beschreibung);
      *(int*) ((nint) pNative + 16) = (int) b.Art;
      *(int*) ((nint) pNative + 20) = (int) b.Intervall;
      Module1.ZuCTime((ATL.CTime*) ((nint) pNative + 24), b.VonDatum);
      Module1.ZuCTime((ATL.CTime*) ((nint) pNative + 32), b.BisDatum);
      *(int*) ((nint) pNative + 40) = b.Buchungstag;
      Module1.ZuCTime((ATL.CTime*) ((nint) pNative + 44), b.AusgefuehrtBis);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 52), b.Konto);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 60), b.Belegnummer);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 64), b.Erweiterungen.ZuPipeFormat());
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 68), b.Bestandskonto);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) pNative + 72), b.Betrieb);
      return pNative;
    }

    /// <summary>
    /// Writes the engine into the native document before the base class stores it: both booking
    /// lists split by Art, the recurring bookings and the fields that UebernehmeInEngine reads. The
    /// old native nodes are left to the host. The pointer map is rebuilt for the new nodes.
    /// </summary>
    internal static unsafe void UebernehmeAusEngine(CEasyCashDocBridge* b)
    {
      // m_pDoc holds the EngineHost address as a 32-bit int.
      EngineHost* host = (EngineHost*) b->m_pDoc;
      BuchungsDocument buchungsDocument = Module1.HoleEngineDokument((gcroot<BuchungsDocument>*) host);
      // The map is cleared first, so pointers to the old nodes no longer resolve to bookings.
      Module1.LeereZuordnung(host);
      // Art 0 (Einnahme) goes to the list head at +216, and art 1 (Ausgabe) goes to +220.
      for (int art = 0; art < 2; ++art)
      {
        // FindAll keeps document order, so the native list follows the engine's current sorting.
        List<Buchung> liste = buchungsDocument.Buchungen.FindAll(x => x.Art == (Buchungsart) art);
        CBuchung* buchung = Module1.ListeZuNativ(liste);
        *(int*) ((nint) b + 216 + 4 * art) = (int) buchung;
        foreach (Buchung managed in liste)
        {
          // The n-th node is paired with the n-th booking by following +36, so the native list
          // must have the same order and length as liste.
          Module1.Zuordne(host, buchung, managed);
          buchung = (CBuchung*) *(int*) ((nint) buchung + 36);
        }
      }
      *(int*) ((nint) b + 228) = (int) Module1.ListeZuNativ(buchungsDocument.Dauerbuchungen);
      *(int*) ((nint) b + 224) = buchungsDocument.Buchungszaehler;
      *(int*) ((nint) b + 232) = buchungsDocument.LaufendeBelegnrEinnahmen;
      *(int*) ((nint) b + 236) = buchungsDocument.LaufendeBelegnrAusgaben;
      *(int*) ((nint) b + 264) = buchungsDocument.LaufendeBelegnrBank;
      *(int*) ((nint) b + 268) = buchungsDocument.LaufendeBelegnrKasse;
      *(int*) ((nint) b + 240) = buchungsDocument.Jahr;
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) b + 244), buchungsDocument.Waehrung);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) b + 248), buchungsDocument.UrspruenglicheWaehrung);
      *(int*) ((nint) b + 252) = (int) buchungsDocument.GlobaleAfaGenauigkeit;
      *(int*) ((nint) b + 260) = buchungsDocument.DokumentVersion;
      *(int*) ((nint) b + 80440) = buchungsDocument.BackupNachfrageIntervallTage;
      Module1.ZuCTime((ATL.CTime*) ((nint) b + 80444), buchungsDocument.BackupNachfrageTermin);
      NativerHost.SetzeCString((ATL.CStringT*) ((nint) b + 256), buchungsDocument.Erweiterungen.ZuPipeFormat());
    }

    /// <summary>
    /// Creates a bridge document in native memory and its EngineHost, whose three handles hold an
    /// empty engine document, pointer map and pointer list.
    /// </summary>
    internal static unsafe CEasyCashDocBridge* ErzeugeBridge()
    {
      // Zeroed memory leaves every base document field and list head at zero until OnNewDocument
      // or loading fills them.
      CEasyCashDocBridge* b = (CEasyCashDocBridge*) NativerHost.Allokiere(sizeof(CEasyCashDocBridge));
      // 12 bytes: three 4-byte gcroot slots at +0, +4 and +8.
      EngineHost* host = (EngineHost*) NativerHost.Allokiere(sizeof(EngineHost));
      Module1.SetzeEngineDokument(Module1.AllokiereEngineDokument((gcroot<BuchungsDocument>*) host), new BuchungsDocument());
      Module1.SetzeZuordnung(Module1.AllokiereZuordnung((gcroot<Dictionary<IntPtr, Buchung>>*) ((nint) host + 4)), new Dictionary<IntPtr, Buchung>());
      Module1.SetzeZeigerListe(Module1.AllokiereZeigerListe((gcroot<List<IntPtr>>*) ((nint) host + 8)), new List<IntPtr>());
      // m_pDoc sits at 80452, directly after the base document, so the host's own fields are not
      // overlapped.
      b->m_pDoc = (int) host;
      return b;
    }

    /// <summary>
    /// Frees the three handles and zeroes the host slot. The native memory stays with the host.
    /// </summary>
    internal static unsafe void GebeFrei(CEasyCashDocBridge* b)
    {
      EngineHost* host = (EngineHost*) b->m_pDoc;
      Module1.FreigebenEngineDokument((gcroot<BuchungsDocument>*) host);
      Module1.FreigebenZuordnung((gcroot<Dictionary<IntPtr, Buchung>>*) ((nint) host + 4));
      Module1.FreigebenZeigerListe((gcroot<List<IntPtr>>*) ((nint) host + 8));
      // After this, any bridge call would treat address 0 as the EngineHost, so GebeFrei runs once
      // and last.
      b->m_pDoc = 0;
    }
  }
}

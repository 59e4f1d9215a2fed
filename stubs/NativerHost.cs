// Stand-in for the native host program: memory, CString, CTime, CArchive, the document base
// class and the booking dialog that the bridge calls. Not the host itself; the README gives the
// text format of the document files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

internal static unsafe class NativerHost
{
  private const int Bereich = 64 << 20;
  // Where the base class keeps its modified flag.
  private const int Geaendert = 4;
  private static readonly DateTime Epoche = new DateTime(1970, 1, 1);
  private static byte* frei;
  private static byte* ende;
  private static readonly sbyte* Leer = (sbyte*) Allokiere(1);

  // Document fields by name, offset and kind: i int, s CString, t CTime.
  private static readonly (string Name, int Offset, char Art)[] Dokumentfelder =
  {
    ("Buchungszaehler", 224, 'i'), ("LaufendeBelegnrEinnahmen", 232, 'i'), ("LaufendeBelegnrAusgaben", 236, 'i'),
    ("Jahr", 240, 'i'), ("Waehrung", 244, 's'), ("UrspruenglicheWaehrung", 248, 's'), ("AfaGenauigkeit", 252, 'i'),
    ("Erweiterungen", 256, 's'), ("DokumentVersion", 260, 'i'), ("LaufendeBelegnrBank", 264, 'i'),
    ("LaufendeBelegnrKasse", 268, 'i'), ("BackupNachfrageIntervallTage", 80440, 'i'), ("BackupNachfrageTermin", 80444, 't'),
  };

  // The fields of a booking line in native offset order; the Uuid at +48 stays in memory only.
  private static readonly (string Name, int Offset, char Art)[] Buchungsfelder =
  {
    ("Betrag", 4, 'i'), ("MwSt", 8, 'i'), ("Beschreibung", 12, 's'), ("Datum", 16, 't'), ("Konto", 24, 's'),
    ("Belegnummer", 28, 's'), ("Erweiterungen", 32, 's'), ("Bestandskonto", 40, 's'), ("Betrieb", 44, 's'),
  };

  private static readonly (string Name, int Offset, char Art)[] Dauerbuchungsfelder =
  {
    ("Betrag", 4, 'i'), ("MwSt", 8, 'i'), ("Beschreibung", 12, 's'), ("Art", 16, 'i'), ("Intervall", 20, 'i'),
    ("VonDatum", 24, 't'), ("BisDatum", 32, 't'), ("Buchungstag", 40, 'i'), ("AusgefuehrtBis", 44, 't'),
    ("Konto", 52, 's'), ("Belegnummer", 60, 's'), ("Erweiterungen", 64, 's'), ("Bestandskonto", 68, 's'), ("Betrieb", 72, 's'),
  };

  // Line name, list head in the document, offset of the next link, node size and fields.
  private static readonly (string Name, int Kopf, int Naechste, int Groesse, (string Name, int Offset, char Art)[] Felder)[] Listen =
  {
    ("Einnahme", 216, 36, sizeof(CBuchung), Buchungsfelder), ("Ausgabe", 220, 36, sizeof(CBuchung), Buchungsfelder),
    ("Dauerbuchung", 228, 56, sizeof(CDauerbuchung), Dauerbuchungsfelder),
  };

  [DllImport("libc")]
  private static extern IntPtr mmap(IntPtr adresse, UIntPtr laenge, int schutz, int art, int datei, IntPtr versatz);

  /// <summary>
  /// Zeroed native memory below 2 GiB, as the bridge keeps pointers in 32-bit slots. Never freed.
  /// </summary>
  internal static void* Allokiere(int groesse)
  {
    if (frei == null || frei + groesse > ende)
    {
      // PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT | MAP_NORESERVE.
      long adresse = (long) mmap(new IntPtr(0x10000000), new UIntPtr(Bereich), 3, 0x4062, -1, IntPtr.Zero);
      if (adresse <= 0 || adresse + Bereich > int.MaxValue)
        throw new OutOfMemoryException("No native memory below 2 GiB: " + adresse);
      frei = (byte*) adresse;
      ende = frei + Bereich;
    }
    void* block = frei;
    frei += (groesse + 7) & ~7;
    return block;
  }

  internal static sbyte* CStringText(ATL.CSimpleStringT* p) => *(int*) p == 0 ? Leer : (sbyte*) *(int*) p;

  internal static void SetzeCString(ATL.CStringT* p, string text)
  {
    byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
    byte* ziel = (byte*) Allokiere(bytes.Length + 1);
    Marshal.Copy(bytes, 0, (IntPtr) ziel, bytes.Length);
    *(int*) p = (int) ziel;
  }

  /// <summary>
  /// CTime(year, month, day, hour, minute, second, nDST); the DST flag has no effect here.
  /// </summary>
  internal static void KonstruiereCTime(ATL.CTime* p, int jahr, int monat, int tag, int stunde, int minute, int sekunde, int sommerzeit)
  {
    *(long*) p = (long) (new DateTime(jahr, monat, tag, stunde, minute, sekunde) - Epoche).TotalSeconds;
  }

  internal static long GetTime(ATL.CTime* p) => *(long*) p;

  internal static void SetzeGeaendert(CEasyCashDoc* d, int geaendert) => *(int*) ((byte*) d + Geaendert) = geaendert;

  internal static int IstGeaendert(CEasyCashDoc* d) => *(int*) ((byte*) d + Geaendert);

  /// <summary>
  /// Empty lists, this year, EUR and running numbers from 1.
  /// </summary>
  internal static int OnNewDocument(CEasyCashDoc* d)
  {
    byte* doc = (byte*) d;
    foreach (int kopf in new[] { 216, 220, 228 })
      *(int*) (doc + kopf) = 0;
    foreach (int nummer in new[] { 232, 236, 264, 268 })
      *(int*) (doc + nummer) = 1;
    *(int*) (doc + 240) = DateTime.Now.Year;
    SetzeCString((ATL.CStringT*) (doc + 244), "EUR");
    return 1;
  }

  /// <summary>
  /// The framework's open: a loading archive over the file, then the document's Serialize.
  /// </summary>
  internal static int OnOpenDocument(CEasyCashDoc* d, sbyte* pfad)
  {
    Module1Serialize(d, pfad, 1);
    return 1;
  }

  /// <summary>
  /// A storing archive over the file, then the document's Serialize; clears the modified flag.
  /// </summary>
  internal static int OnSaveDocument(CEasyCashDoc* d, sbyte* pfad)
  {
    Module1Serialize(d, pfad, 0);
    SetzeGeaendert(d, 0);
    return 1;
  }

  // The framework calls the document's virtual Serialize, which is the bridge's.
  private static void Module1Serialize(CEasyCashDoc* d, sbyte* pfad, int modus)
  {
    CArchive* ar = (CArchive*) Allokiere(sizeof(CArchive));
    SetzeCString((ATL.CStringT*) ar, new string(pfad));
    *(int*) ((byte*) ar + 24) = modus;
    ECTBridge.Module1.Serialize((CEasyCashDocBridge*) d, ar);
  }

  /// <summary>
  /// The base class's Serialize in the text format: one Name=value a line, bookings with their
  /// fields separated by ';'. Loading starts from empty lists and ignores unknown names.
  /// </summary>
  internal static void Serialize(CEasyCashDoc* d, CArchive* ar)
  {
    byte* doc = (byte*) d;
    string pfad = new string(CStringText((ATL.CSimpleStringT*) ar));
    if ((*(int*) ((byte*) ar + 24) & 1) == 0)
    {
      List<string> zeilen = new List<string>();
      foreach (var feld in Dokumentfelder)
        zeilen.Add(feld.Name + "=" + Lies(doc, feld.Offset, feld.Art));
      foreach (var liste in Listen)
      {
        for (byte* p = (byte*) *(int*) (doc + liste.Kopf); p != null; p = (byte*) *(int*) (p + liste.Naechste))
        {
          List<string> werte = new List<string>();
          foreach (var feld in liste.Felder)
            werte.Add(Lies(p, feld.Offset, feld.Art));
          zeilen.Add(liste.Name + "=" + string.Join(";", werte));
        }
      }
      File.WriteAllLines(pfad, zeilen);
      return;
    }
    foreach (var liste in Listen)
      *(int*) (doc + liste.Kopf) = 0;
    foreach (string zeile in File.ReadAllLines(pfad))
    {
      int gleich = zeile.IndexOf('=');
      if (gleich < 0 || zeile.StartsWith("#"))
        continue;
      string name = zeile.Substring(0, gleich);
      string wert = zeile.Substring(gleich + 1);
      foreach (var feld in Dokumentfelder)
      {
        if (feld.Name == name)
          Schreibe(doc, feld.Offset, feld.Art, wert);
      }
      foreach (var liste in Listen)
      {
        if (liste.Name != name)
          continue;
        byte* knoten = (byte*) Allokiere(liste.Groesse);
        string[] teile = wert.Split(';');
        for (int i = 0; i < liste.Felder.Length; ++i)
          Schreibe(knoten, liste.Felder[i].Offset, liste.Felder[i].Art, i < teile.Length ? teile[i] : "");
        int* link = (int*) (doc + liste.Kopf);
        while (*link != 0)
          link = (int*) (*link + liste.Naechste);
        *link = (int) knoten;
      }
    }
  }

  /// <summary>
  /// The host's booking dialog on the console: each field with its value, where an empty answer
  /// keeps it and one that does not parse is asked again, then OK or cancel. Edits the booking
  /// only on OK and returns 1 then, else 0; the end of input cancels.
  /// </summary>
  internal static int BuchungsDialog(CBuchung* buchung, HWND__* fenster)
  {
    byte* entwurf = (byte*) Allokiere(sizeof(CBuchung));
    Buffer.MemoryCopy(buchung, entwurf, sizeof(CBuchung), sizeof(CBuchung));
    for (int i = 0; i < Buchungsfelder.Length; ++i)
    {
      var feld = Buchungsfelder[i];
      Console.Write(feld.Name + " [" + Lies(entwurf, feld.Offset, feld.Art) + "]: ");
      string antwort = Console.ReadLine();
      if (antwort == null)
        return 0;
      try
      {
        if (antwort.Length > 0)
          Schreibe(entwurf, feld.Offset, feld.Art, antwort);
      }
      catch (Exception e) when (e is FormatException || e is OverflowException)
      {
        Console.WriteLine("Ungültig: " + antwort);
        --i;
      }
    }
    Console.Write("Übernehmen (j/n)? ");
    if (Console.ReadLine()?.Trim() != "j")
      return 0;
    Buffer.MemoryCopy(entwurf, buchung, sizeof(CBuchung), sizeof(CBuchung));
    return 1;
  }

  private static string Lies(byte* p, int offset, char art)
  {
    if (art == 'i')
      return (*(int*) (p + offset)).ToString(CultureInfo.InvariantCulture);
    if (art == 's')
      return new string(CStringText((ATL.CSimpleStringT*) (p + offset)));
    return Epoche.AddSeconds(*(long*) (p + offset)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// An empty text gives 0 for a number or a date. Text that does not parse throws.
  /// </summary>
  private static void Schreibe(byte* p, int offset, char art, string text)
  {
    if (art == 's')
      SetzeCString((ATL.CStringT*) (p + offset), text);
    else if (art == 'i')
      *(int*) (p + offset) = text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
    else
      *(long*) (p + offset) = text.Length == 0 ? 0 : (long) (DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture) - Epoche).TotalSeconds;
  }
}

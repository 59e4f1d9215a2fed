/*
 * The tests check round trips between document text files, native document memory and the managed
 * engine. Oeffne writes text to a temporary file and opens it through the host's open path.
 * SpeichereUndOeffne saves a bridge to another temporary file and reopens that text in a fresh
 * bridge, so each comparison spans two separate documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ECTBridge;
using ECTEngine;
using Xunit;

public unsafe class DokumentTests
{
  /// <summary>
  /// A booking line lists its fields in native order, separated by ';': gross cent, tax rate times
  /// 1000, description, date, account, receipt number, extensions, stock account and business.
  /// Missing trailing fields load as empty. In the Dauerbuchung line, the fourth and fifth fields
  /// are Art and Intervall.
  /// </summary>
  internal const string Datei = "Jahr=2024\nLaufendeBelegnrEinnahmen=3\nLaufendeBelegnrAusgaben=7\nErweiterungen=Steuer|Nummer=123||\n" +
    "Einnahme=11900;19000;Beratung;2024-03-15;Erlöse;E1\nEinnahme=5350;7000;Buch;2024-01-10;Erlöse 7 %;E2;Shop|Id=9||\n" +
    "Ausgabe=2380;19000;Papier;2024-02-01;Büro;A1;;Kasse;Haupt\nDauerbuchung=50000;0;Miete;1;2;2024-01-01;2024-12-31;1;2024-02-01;Raum;D1\n";

  internal static CEasyCashDocBridge* Oeffne(string text)
  {
    string pfad = Path.GetTempFileName();
    File.WriteAllText(pfad, text);
    CEasyCashDocBridge* b = Module1.ErzeugeBridge();
    fixed (byte* p = Encoding.UTF8.GetBytes(pfad + "\0"))
      NativerHost.OnOpenDocument((CEasyCashDoc*) b, (sbyte*) p);
    return b;
  }

  internal static CEasyCashDocBridge* SpeichereUndOeffne(CEasyCashDocBridge* b)
  {
    string pfad = Path.GetTempFileName();
    fixed (byte* p = Encoding.UTF8.GetBytes(pfad + "\0"))
      Module1.OnSaveDocument(b, (sbyte*) p);
    return Oeffne(File.ReadAllText(pfad));
  }

  [Fact]
  public void NeuesDokument()
  {
    CEasyCashDocBridge* b = Module1.ErzeugeBridge();
    Assert.Equal(1, Module1.OnNewDocument(b));
    BuchungsDocument doc = Module1.GetEngine(b);
    Assert.Equal(DateTime.Now.Year, doc.Jahr);
    Assert.Equal("EUR", doc.Waehrung);
    Assert.Equal(1, doc.LaufendeBelegnrAusgaben);
    Assert.Empty(doc.Buchungen);
  }

  [Fact]
  public void OeffnenUebernimmtAllesInDieEngine()
  {
    CEasyCashDocBridge* b = Oeffne(Datei);
    BuchungsDocument doc = Module1.GetEngine(b);
    // The engine holds Einnahmen and Ausgaben in one list in date order: Buch on 01-10, Papier on
    // 02-01, Beratung on 03-15. The file order differs.
    Assert.Equal(new[] { "Buch", "Papier", "Beratung" }, doc.Buchungen.Select(x => x.Beschreibung));
    Buchung buch = doc.Buchungen[0];
    // The extension text "Shop|Id=9||" is parsed into the booking's store, so Shop/Id reads 9.
    Assert.Equal((Buchungsart.Einnahme, 5350L, 7000, new DateTime(2024, 1, 10), "Erlöse 7 %", "E2", "9"), (buch.Art, buch.BruttoBetrag.InCent, buch.BruttoBetrag.MwStSatz, buch.Datum, buch.Konto, buch.Belegnummer, buch.Erweiterungen.Hole("Shop", "Id", "")));
    Assert.Equal((Buchungsart.Ausgabe, "Kasse", "Haupt"), (doc.Buchungen[1].Art, doc.Buchungen[1].Bestandskonto, doc.Buchungen[1].Betrieb));
    Dauerbuchung miete = Assert.Single(doc.Dauerbuchungen);
    // Art 1 in the file is Ausgabe.
    Assert.Equal((50000L, Buchungsart.Ausgabe, 2, new DateTime(2024, 12, 31), 1, "Raum", "D1"), (miete.BruttoBetrag.InCent, miete.Art, (int) miete.Intervall, miete.BisDatum, miete.Buchungstag, miete.Konto, miete.Belegnummer));
    Assert.Equal((2024, 3, 7, "123"), (doc.Jahr, doc.LaufendeBelegnrEinnahmen, doc.LaufendeBelegnrAusgaben, doc.Erweiterungen.Hole("Steuer", "Nummer", "")));
    // Offset 216 holds the head of the native Einnahme list, whose first node is the file's first
    // Einnahme, Beratung. The test expects it to map to the same engine object at index 2.
    CBuchung* erste = (CBuchung*) *(int*) ((nint) b + 216);
    Assert.Same(doc.Buchungen[2], Module1.FindManagedFor(b, erste));
  }

  [Fact]
  public void SpeichernSchreibtDieEngineZurueck()
  {
    CEasyCashDocBridge* b = Oeffne(Datei);
    BuchungsDocument doc = Module1.GetEngine(b);
    // The new booking exists only in the engine. Dated 2024-05-02, it sorts last both here and
    // after reopening, so the ordered comparison below lines up.
    doc.Buchungen.Add(new Buchung { Art = Buchungsart.Ausgabe, BruttoBetrag = Betrag.AusCent(999, 7000), Datum = new DateTime(2024, 5, 2), Beschreibung = "Neu", Konto = "Porto", Belegnummer = "A2" });
    doc.Jahr = 2025;
    BuchungsDocument wieder = Module1.GetEngine(SpeichereUndOeffne(b));
    Assert.Equal(doc.Buchungen.Select(x => (x.Art, x.BruttoBetrag.InCent, x.BruttoBetrag.MwStSatz, x.Datum, x.Beschreibung, x.Konto, x.Belegnummer, x.Erweiterungen.ZuPipeFormat())),
      wieder.Buchungen.Select(x => (x.Art, x.BruttoBetrag.InCent, x.BruttoBetrag.MwStSatz, x.Datum, x.Beschreibung, x.Konto, x.Belegnummer, x.Erweiterungen.ZuPipeFormat())));
    // AusgefuehrtBis comes from the ninth Dauerbuchung field, 2024-02-01.
    Assert.Equal((2025, "Raum", new DateTime(2024, 2, 1)), (wieder.Jahr, wieder.Dauerbuchungen[0].Konto, wieder.Dauerbuchungen[0].AusgefuehrtBis));
  }

  [Fact]
  public void NeuAufbauBehaeltUuidUndVerdoppeltNichts()
  {
    CEasyCashDocBridge* b = Oeffne(Datei);
    BuchungsDocument doc = Module1.GetEngine(b);
    Guid[] vorher = doc.Buchungen.Select(x => x.Uuid).ToArray();
    // The file stores no Uuid, so this checks a rebuild over the same native memory: each booking
    // keeps its Uuid, and the Dauerbuchung is not added twice.
    Module1.UebernehmeInEngine(b);
    Assert.Equal(vorher, doc.Buchungen.Select(x => x.Uuid));
    Assert.Single(doc.Dauerbuchungen);
  }
}

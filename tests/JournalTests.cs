/*
 * Drives the journal view as a user would, using the shared test document and its embedded
 * journal. Dialog answers are fed through console input before each action. The tests then check
 * the engine document, the journal rows and the changed flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ECTBridge;
using ECTEngine;
using ECTViews.Journal;
using Xunit;

public unsafe class JournalTests
{
  /// <summary>
  /// Nine empty answers keep every field of the edit dialog as it is, so only the following j/n
  /// decides between OK and cancel.
  /// </summary>
  private const string Behalten = "\n\n\n\n\n\n\n\n\n";
  /// <summary>
  /// xUnit builds a new instance for each test, so every test opens the document again and starts
  /// from its three stored bookings.
  /// </summary>
  private readonly CEasyCashDocBridge* b = DokumentTests.Oeffne(DokumentTests.Datei);
  private readonly JournalAnsicht journal;

  public JournalTests() => this.journal = NativeBridge.BetteJournalEin(this.b, null);

  private BuchungsDocument Doc => Module1.GetEngine(this.b);

  private static void Antworte(string antworten) => Console.SetIn(new StringReader(antworten));

  [Fact]
  public void BearbeitenNurBeiOk()
  {
    List<Buchung> zeilen = this.journal.Zeilen;
    // A new amount is typed, but the closing "n" cancels the edit: the amount must stay 11900 and
    // the journal must keep the same row list.
    Antworte("1\n\n\n\n\n\n\n\n\nn\n");
    // Journal rows are counted from 1, so row 3 is Buchungen[2].
    this.journal.Bearbeiten(3);
    Assert.Equal(11900L, this.Doc.Buchungen[2].BruttoBetrag.InCent);
    Assert.Same(zeilen, this.journal.Zeilen);
    // "abc" is not accepted as an amount, so the dialog asks again and then takes 12500.
    Antworte("abc\n12500\n\nNeu\n\n\n\n\n\n\nj\n");
    this.journal.Bearbeiten(3);
    Assert.Equal((12500L, "Neu"), (this.Doc.Buchungen[2].BruttoBetrag.InCent, this.Doc.Buchungen[2].Beschreibung));
    // After OK, the journal row must be the same object as the engine booking, not a copy.
    Assert.Same(this.Doc.Buchungen[2], this.journal.Zeilen[2]);
    Assert.Equal(1, NativerHost.IstGeaendert((CEasyCashDoc*) this.b));
  }

  [Fact]
  public void KopierenBleibtBeiOkUndGehtBeiAbbruch()
  {
    Antworte(Behalten + "j\n");
    this.journal.Kopieren(3);
    Assert.Equal(4, this.journal.Zeilen.Count);
    Buchung kopie = this.Doc.Buchungen[3];
    Assert.Equal(("Beratung", "E1"), (kopie.Beschreibung, kopie.Belegnummer));
    // A copy keeps its description and receipt number but must get its own Uuid.
    Assert.NotEqual(this.Doc.Buchungen[2].Uuid, kopie.Uuid);
    List<Buchung> zeilen = this.journal.Zeilen;
    Antworte(Behalten + "n\n");
    this.journal.Kopieren(1);
    // Syncing into the engine after the cancelled copy must still leave four bookings.
    Module1.UebernehmeInEngine(this.b);
    Assert.Equal(4, this.Doc.Buchungen.Count);
    Assert.Same(zeilen, this.journal.Zeilen);
  }

  [Fact]
  public void KopierenMitNeuerBelegnummerNimmtDieLaufendeNummerDerArt()
  {
    Antworte(Behalten + "j\n" + Behalten + "j\n");
    this.journal.KopierenMitNeuerBelegnummer(1);
    this.journal.KopierenMitNeuerBelegnummer(3);
    // After two confirmed copies the document holds five bookings, and their receipt numbers must
    // appear in exactly this order.
    Assert.Equal(new[] { "E2", "3", "A1", "7", "E1" }, this.Doc.Buchungen.Select(x => x.Belegnummer));
  }

  [Fact]
  public void IndexVonBuchungFaelltAufUuidZurueck()
  {
    Buchung kopie = this.Doc.Buchungen[1].Clone();
    // The clone is a different object, yet index 1 is still found, so the lookup falls back to
    // matching the Uuid.
    Assert.Equal(1, Module1.IndexVonBuchung(this.Doc, kopie));
    kopie.Uuid = Guid.NewGuid();
    Assert.Equal(-1, Module1.IndexVonBuchung(this.Doc, kopie));
  }
}

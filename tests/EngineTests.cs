/*
 * Covers the engine's core rules: the bridge self-test, net amounts rounded to whole cents, the
 * pipe format for extension values, and summing income by month and account.
 */
using System;
using ECTBridge;
using ECTEngine;
using Xunit;

// The tests share the settings file, the embedded journals and the console input.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
  [Fact]
  public void SelbsttestGibtNull()
  {
    Assert.Equal(0, Module1.ECT_BridgeSelfTest());
  }

  [Fact]
  public void NettoRundetAufGanzeCent()
  {
    Assert.Equal(935L, Betrag.AusCent(1000, 7000).NettoInCent);
    // A negative gross amount gives the exact negative of the positive result.
    Assert.Equal(-935L, Betrag.AusCent(-1000, 7000).NettoInCent);
  }

  [Fact]
  public void PipeFormatMitMehrerenErweiterungen()
  {
    // Each extension is a name followed by key=value fields, and "||" closes it; a missing key or
    // a missing extension returns the given default.
    ErweiterungStore store = ErweiterungStore.AusPipeFormat("A|x=1|y=2||B|x=3||");
    Assert.Equal("2", store.Hole("A", "y", ""));
    Assert.Equal("3", store.Hole("B", "x", ""));
    Assert.Equal("fehlt", store.Hole("A", "z", "fehlt"));
    Assert.Equal("fehlt", store.Hole("C", "x", "fehlt"));
    // Writing the store back must reproduce the input string exactly, including the order of keys
    // and extensions.
    Assert.Equal("A|x=1|y=2||B|x=3||", store.ZuPipeFormat());
  }

  [Fact]
  public void EinnahmenSummeFiltertMonatUndKonto()
  {
    BuchungsDocument doc = new BuchungsDocument();
    doc.Buchungen.Add(new Buchung { Art = Buchungsart.Einnahme, BruttoBetrag = Betrag.AusCent(100, 0), Datum = new DateTime(2024, 3, 1), Konto = "A" });
    doc.Buchungen.Add(new Buchung { Art = Buchungsart.Einnahme, BruttoBetrag = Betrag.AusCent(200, 0), Datum = new DateTime(2024, 4, 1), Konto = "B" });
    doc.Buchungen.Add(new Buchung { Art = Buchungsart.Ausgabe, BruttoBetrag = Betrag.AusCent(400, 0), Datum = new DateTime(2024, 3, 1), Konto = "A" });
    // Month 0 and an empty account both mean no filter, and the expense is never counted: 100 +
    // 200 = 300.
    Assert.Equal(300L, doc.EinnahmenSumme(0, ""));
    Assert.Equal(100L, doc.EinnahmenSumme(3, ""));
    Assert.Equal(200L, doc.EinnahmenSumme(0, "B"));
    Assert.Equal(0L, doc.EinnahmenSumme(3, "B"));
  }
}

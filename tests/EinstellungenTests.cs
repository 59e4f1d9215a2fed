/*
 * Checks two groups of native-style exports: settings saved and read by key, which must also land
 * in Einstellungen.txt beside the test binaries, and the account counts and per-year balances of
 * the stock accounts. Keys are passed as pinned, NUL-terminated UTF-8 bytes.
 */
using System;
using System.IO;
using System.Text;
using ECTBridge;
using Xunit;

public unsafe class EinstellungenTests
{
  [Fact]
  public void EinstellungenGehenDurchDieExporteUndDieDatei()
  {
    string name = "Test" + Guid.NewGuid().ToString("N");
    // The trailing NUL is needed because the exports read the key as a C string through sbyte*.
    fixed (byte* zahl = Encoding.UTF8.GetBytes(name + "Zahl\0"), schalter = Encoding.UTF8.GetBytes(name + "Schalter\0"))
    {
      Assert.Equal(7, Module1.ECT_HoleEinstellungInt((sbyte*) zahl, 7));
      Module1.ECT_SpeichereEinstellungInt((sbyte*) zahl, -42);
      Module1.ECT_SpeichereEinstellungBool((sbyte*) schalter, 5);
      Module1.ECT_SpeichereEinstellungInt(null, 3);
      Assert.Equal(-42, Module1.ECT_HoleEinstellungInt((sbyte*) zahl, 7));
      Assert.Equal(1, Module1.ECT_HoleEinstellungBool((sbyte*) schalter, 0));
      Assert.Equal(0, Module1.ECT_HoleEinstellungInt(null, 0));
    }
    string datei = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Einstellungen.txt"));
    Assert.Contains(name + "Zahl=-42", datei);
    Assert.DoesNotContain("=3\n", datei);
  }

  [Fact]
  public void KontenUndBestandskontoSaldo()
  {
    Assert.Equal((3, 4, 1, 2), (Module1.ECT_AnzahlEinnahmenKonten(), Module1.ECT_AnzahlAusgabenKonten(), Module1.ECT_AnzahlBetriebe(), Module1.ECT_AnzahlBestandskonten()));
    int cent = -1;
    Assert.Equal((1, 152340), (Module1.ECT_HoleBestandskontoSaldo(0, 2024, &cent), cent));
    Assert.Equal((1, 1025001), (Module1.ECT_HoleBestandskontoSaldo(1, 2024, &cent), cent));
    Assert.Equal((0, 0), (Module1.ECT_HoleBestandskontoSaldo(1, 2025, &cent), cent));
    // Resetting to -1 proves that the failing call on the next line still writes 0 to the out
    // value.
    cent = -1;
    Assert.Equal((0, 0), (Module1.ECT_HoleBestandskontoSaldo(2, 2024, &cent), cent));
  }
}

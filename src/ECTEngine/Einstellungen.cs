/*
 * Settings are kept as text pairs, read on first access from a file beside the program and cached
 * in a static dictionary. Speichere changes one pair and rewrites the whole file. The typed
 * readers parse the stored text and fall back to the caller's default. The list properties split
 * names at '|', and Bestandskonten reuses the extension pipe parser to build balances by year.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ECTEngine
{
  /// <summary>
  /// The program's settings: one Key=Value file next to the program, written whole on every save.
  /// EinnahmenKonten, AusgabenKonten and Betriebe hold names separated by '|'; Bestandskonten holds
  /// the balances in the pipe format, Name|2024=1523.40||.
  /// </summary>
  public static class Einstellungen
  {
    private static readonly string Datei = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Einstellungen.txt");
    private static Dictionary<string, string> werte;

    private static Dictionary<string, string> Werte
    {
      get
      {
        // Loading runs once. A missing file gives an empty set. A line without '=', or one
        // starting with it, is skipped. The value keeps any further '=', so "a=b=c" gives key a
        // and value "b=c". A later duplicate key overwrites the earlier one.
        if (werte == null)
        {
          werte = new Dictionary<string, string>();
          foreach (string zeile in File.Exists(Datei) ? File.ReadAllLines(Datei) : new string[0])
          {
            int gleich = zeile.IndexOf('=');
            if (gleich > 0)
              werte[zeile.Substring(0, gleich)] = zeile.Substring(gleich + 1);
          }
        }
        return werte;
      }
    }

    /// <summary>
    /// A missing key reads as "", which makes HoleInt and HoleBool return their default.
    /// </summary>
    private static string Hole(string schluessel) => Werte.TryGetValue(schluessel, out string wert) ? wert : "";

    /// <summary>
    /// "-12" gives -12, while "12.5" or "" give the default.
    /// </summary>
    public static int HoleInt(string schluessel, int standard) => int.TryParse(Hole(schluessel), NumberStyles.Integer, CultureInfo.InvariantCulture, out int wert) ? wert : standard;

    /// <summary>
    /// Speichere writes a bool as True or False, which this reads back.
    /// </summary>
    public static bool HoleBool(string schluessel, bool standard) => bool.TryParse(Hole(schluessel), out bool wert) ? wert : standard;

    public static void Speichere(string schluessel, object wert)
    {
      Werte[schluessel] = Convert.ToString(wert, CultureInfo.InvariantCulture);
      File.WriteAllLines(Datei, Werte.Select(w => w.Key + "=" + w.Value));
    }

    public static IReadOnlyList<string> EinnahmenKonten => Namen("EinnahmenKonten");

    public static IReadOnlyList<string> AusgabenKonten => Namen("AusgabenKonten");

    public static IReadOnlyList<string> Betriebe => Namen("Betriebe");

    public static IReadOnlyList<Bestandskonto> Bestandskonten
    {
      get
      {
        // Each pipe block becomes one account, and its name is dropped. "Kasse|2024=1523.40||"
        // gives a Saldo of {2024: 1523.40}. A year or amount that does not parse throws.
        return ErweiterungStore.AusPipeFormat(Hole("Bestandskonten")).Eintraege.Values.Select(salden => new Bestandskonto(salden.ToDictionary(s => int.Parse(s.Key, CultureInfo.InvariantCulture), s => decimal.Parse(s.Value, CultureInfo.InvariantCulture)))).ToList();
      }
    }

    /// <summary>
    /// Empty parts are dropped, so "A||B" gives A and B, and a missing key gives an empty list.
    /// </summary>
    private static IReadOnlyList<string> Namen(string schluessel) => Hole(schluessel).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
  }

  public class Bestandskonto
  {
    public Bestandskonto(IReadOnlyDictionary<int, decimal> saldo) => this.Saldo = saldo;

    /// <summary>
    /// The balance by year.
    /// </summary>
    public IReadOnlyDictionary<int, decimal> Saldo { get; }
  }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ECTEngine;

namespace ECTViews.Journal
{
  /// <summary>
  /// Shows the bookings of one engine document as they stood at its last refresh, and raises the
  /// requests for the booking of one row, numbered from 1.
  /// </summary>
  public class JournalAnsicht
  {
    public JournalAnsicht(BuchungsDocument dokument) => this.Dokument = dokument;

    public BuchungsDocument Dokument { get; }

    public List<Buchung> Zeilen { get; private set; } = new List<Buchung>();

    public event Action<Buchung> BuchungBearbeiten;

    public event Action<Buchung> BuchungKopieren;

    public event Action<Buchung> BuchungKopierenMitNeuerBelegnummer;

    public void Bearbeiten(int zeile) => this.BuchungBearbeiten?.Invoke(this.Zeilen[zeile - 1]);

    public void Kopieren(int zeile) => this.BuchungKopieren?.Invoke(this.Zeilen[zeile - 1]);

    public void KopierenMitNeuerBelegnummer(int zeile) => this.BuchungKopierenMitNeuerBelegnummer?.Invoke(this.Zeilen[zeile - 1]);

    public void Aktualisiere() => this.Zeilen = new List<Buchung>(this.Dokument.Buchungen);

    /// <summary>
    /// Writes the rows, numbered from 1.
    /// </summary>
    public void Zeige(TextWriter ausgabe)
    {
      for (int i = 0; i < this.Zeilen.Count; ++i)
      {
        Buchung b = this.Zeilen[i];
        ausgabe.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,3}  {1:yyyy-MM-dd}  {2,-8} {3,10:0.00}  {4} | {5} | {6}", i + 1, b.Datum, b.Art, b.BruttoBetrag.InCent / 100m, b.Beschreibung, b.Konto, b.Belegnummer));
      }
    }
  }

  public static class JournalEmbed
  {
    internal static readonly List<JournalAnsicht> Journale = new List<JournalAnsicht>();

    public static JournalAnsicht Einbetten(BuchungsDocument dokument)
    {
      JournalAnsicht journal = new JournalAnsicht(dokument);
      JournalEmbed.Journale.Add(journal);
      journal.Aktualisiere();
      return journal;
    }

    /// <param name="dokument">null: every embedded journal, the only use there is.</param>
    public static void AktualisiereAlle(BuchungsDocument dokument) => JournalEmbed.Journale.ForEach(j => j.Aktualisiere());
  }

  public static class JournalHost
  {
    /// <summary>
    /// Refreshes the open journal, the one embedded last.
    /// </summary>
    /// <param name="dokument">null: the open journal, whatever its document.</param>
    public static void AktualisiereOffenesJournal(BuchungsDocument dokument)
    {
      if (JournalEmbed.Journale.Count > 0)
        JournalEmbed.Journale[JournalEmbed.Journale.Count - 1].Aktualisiere();
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace ECTEngine
{
  /// <summary>
  /// The managed engine's document. Einnahmen and Ausgaben share one list and differ by Art.
  /// </summary>
  public class BuchungsDocument
  {
    public List<Buchung> Buchungen { get; } = new List<Buchung>();
    public List<Dauerbuchung> Dauerbuchungen { get; } = new List<Dauerbuchung>();
    public int Buchungszaehler { get; set; }
    public int LaufendeBelegnrEinnahmen { get; set; }
    public int LaufendeBelegnrAusgaben { get; set; }
    public int LaufendeBelegnrBank { get; set; }
    public int LaufendeBelegnrKasse { get; set; }
    public int Jahr { get; set; }
    public string Waehrung { get; set; } = "";
    public string UrspruenglicheWaehrung { get; set; } = "";
    public AfaGenauigkeit GlobaleAfaGenauigkeit { get; set; }
    public int DokumentVersion { get; set; }
    public int BackupNachfrageIntervallTage { get; set; }
    public DateTime BackupNachfrageTermin { get; set; }
    public ErweiterungStore Erweiterungen { get; set; } = new ErweiterungStore();

    /// <summary>
    /// Orders the bookings by date. Bookings of the same date keep their order.
    /// </summary>
    public void Sort()
    {
      List<Buchung> sortiert = this.Buchungen.OrderBy(b => b.Datum).ToList();
      this.Buchungen.Clear();
      this.Buchungen.AddRange(sortiert);
    }

    /// <summary>
    /// The gross sum of the Einnahmen in cent. Month 0 takes every month, an empty account every
    /// account.
    /// </summary>
    public long EinnahmenSumme(int monat, string konto)
    {
      return this.Buchungen.Where(b => b.Art == Buchungsart.Einnahme && (monat == 0 || b.Datum.Month == monat) && (string.IsNullOrEmpty(konto) || b.Konto == konto)).Sum(b => b.BruttoBetrag.InCent);
    }
  }
}

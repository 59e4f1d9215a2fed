using System;

namespace ECTEngine
{
  public enum Buchungsart
  {
    Einnahme = 0,
    Ausgabe = 1,
  }

  // Intervall and AfaGenauigkeit pass unchanged between the native document and the engine; no
  // caller names a value.
  public enum Intervall
  {
  }

  public enum AfaGenauigkeit
  {
  }

  public class Buchung
  {
    public Buchungsart Art { get; set; }
    public Betrag BruttoBetrag { get; set; } = Betrag.AusCent(0, 0);
    public string Beschreibung { get; set; } = "";
    public DateTime Datum { get; set; }
    public string Konto { get; set; } = "";
    public string Belegnummer { get; set; } = "";
    public string Bestandskonto { get; set; } = "";
    public string Betrieb { get; set; } = "";
    public ErweiterungStore Erweiterungen { get; set; } = new ErweiterungStore();

    /// <summary>
    /// Identifies a booking across engine rebuilds. Equality stays by reference.
    /// </summary>
    public Guid Uuid { get; set; } = Guid.NewGuid();

    /// <summary>
    /// Copies every field, the Uuid included; the copy gets its own extensions.
    /// </summary>
    public Buchung Clone()
    {
      Buchung kopie = (Buchung) this.MemberwiseClone();
      kopie.Erweiterungen = ErweiterungStore.AusPipeFormat(this.Erweiterungen.ZuPipeFormat());
      return kopie;
    }
  }

  public class Dauerbuchung
  {
    public Buchungsart Art { get; set; }
    public Betrag BruttoBetrag { get; set; }
    public string Beschreibung { get; set; }
    public Intervall Intervall { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime BisDatum { get; set; }
    public int Buchungstag { get; set; }
    public DateTime AusgefuehrtBis { get; set; }
    public string Konto { get; set; }
    public string Belegnummer { get; set; }
    public string Bestandskonto { get; set; }
    public string Betrieb { get; set; }
    public ErweiterungStore Erweiterungen { get; set; }
  }
}

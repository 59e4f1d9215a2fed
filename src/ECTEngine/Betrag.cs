using System;

namespace ECTEngine
{
  /// <summary>
  /// A gross amount in cent with its tax rate scaled by 1000, so 19000 is 19 %.
  /// </summary>
  public class Betrag
  {
    public long InCent { get; private set; }

    public int MwStSatz { get; private set; }

    public static Betrag AusCent(long brutto, int mwStSatz) => new Betrag { InCent = brutto, MwStSatz = mwStSatz };

    /// <summary>
    /// The net share, rounded to whole cent with halves away from zero.
    /// </summary>
    public long NettoInCent => (long) Math.Round(InCent * 100000m / (100000 + MwStSatz), MidpointRounding.AwayFromZero);
  }
}

using System;
using System.Collections.Generic;

namespace ECTEngine
{
  public static class Einstellungen
  {
    public static int HoleInt(string schluessel, int standard) => throw new NotImplementedException();
    public static bool HoleBool(string schluessel, bool standard) => throw new NotImplementedException();
    public static void Speichere(string schluessel, object wert) => throw new NotImplementedException();
    public static IReadOnlyList<string> EinnahmenKonten => throw new NotImplementedException();
    public static IReadOnlyList<string> AusgabenKonten => throw new NotImplementedException();
    public static IReadOnlyList<string> Betriebe => throw new NotImplementedException();
    public static IReadOnlyList<Bestandskonto> Bestandskonten => throw new NotImplementedException();
  }

  public class Bestandskonto
  {
    public IReadOnlyDictionary<int, decimal> Saldo => throw new NotImplementedException();
  }
}

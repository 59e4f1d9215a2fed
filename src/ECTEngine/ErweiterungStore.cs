using System;
using System.Collections.Generic;
using System.Linq;

namespace ECTEngine
{
  /// <summary>
  /// Values of the extensions by extension name and key. The pipe format is
  /// Name|Key=Wert|Key2=Wert2||Name2|...||.
  /// </summary>
  public class ErweiterungStore
  {
    public Dictionary<string, Dictionary<string, string>> Eintraege { get; } = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// A null or empty text gives an empty store. A part without '=' is skipped.
    /// </summary>
    public static ErweiterungStore AusPipeFormat(string text)
    {
      ErweiterungStore store = new ErweiterungStore();
      foreach (string block in (text ?? "").Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] teile = block.Split('|');
        Dictionary<string, string> werte = new Dictionary<string, string>();
        foreach (string teil in teile.Skip(1))
        {
          int gleich = teil.IndexOf('=');
          if (gleich > 0)
            werte[teil.Substring(0, gleich)] = teil.Substring(gleich + 1);
        }
        store.Eintraege[teile[0]] = werte;
      }
      return store;
    }

    public string Hole(string name, string key, string standard)
    {
      return this.Eintraege.TryGetValue(name, out Dictionary<string, string> werte) && werte.TryGetValue(key, out string wert) ? wert : standard;
    }

    public string ZuPipeFormat()
    {
      return string.Concat(this.Eintraege.Select(e => e.Key + string.Concat(e.Value.Select(w => "|" + w.Key + "=" + w.Value)) + "||"));
    }
  }
}

// The example host: does the native host program's part on the console, and no more. Commands
// are read from standard input; see the README.
using System;
using System.IO;
using System.Text;
using ECTBridge;
using ECTViews.Journal;

internal static unsafe class Programm
{
  private static int Main(string[] args)
  {
    // Exactly one argument is expected: the path of the document file. Any other count prints the
    // usage line and ends with exit code 2.
    if (args.Length != 1)
    {
      Console.Error.WriteLine("Aufruf: ECTBeispiel DATEI");
      return 2;
    }
    Console.WriteLine("Selbsttest: " + Module1.ECT_BridgeSelfTest());
    CEasyCashDocBridge* dokument = Module1.ErzeugeBridge();
    // The path goes to native code as NUL-terminated UTF-8. The fixed block keeps the array pinned
    // through the whole command loop, because speichern passes the same pointer again.
    fixed (byte* pfad = Encoding.UTF8.GetBytes(args[0] + "\0"))
    {
      // An existing file is loaded through the host's open path. A missing one starts a new
      // document, and speichern later writes it to this path.
      if (File.Exists(args[0]))
        NativerHost.OnOpenDocument((CEasyCashDoc*) dokument, (sbyte*) pfad);
      else
        Module1.OnNewDocument(dokument);
      // No window handle is passed. The journal's row commands reach the handler that this call
      // wires to the bridge document.
      JournalAnsicht journal = NativeBridge.BetteJournalEin(dokument, null);
      journal.Zeige(Console.Out);
      string zeile;
      // Input ends at end of stream or at a line that reads ende once trimmed.
      while ((zeile = Console.ReadLine()) != null && zeile.Trim() != "ende")
      {
        string[] w = zeile.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int n = 0;
        // Row numbers count from 1 against the journal's rows as of its last refresh. With three
        // rows, "bearbeiten 4" fails here and falls through to the Keine Zeile case.
        bool zeileOk = w.Length == 2 && int.TryParse(w[1], out n) && n >= 1 && n <= journal.Zeilen.Count;
        // An empty or blank line has no words and gives "", which reaches the default case.
        switch (w.Length == 0 ? "" : w[0])
        {
          case "bearbeiten" when zeileOk:
            journal.Bearbeiten(n);
            break;
          case "kopieren" when zeileOk:
            journal.Kopieren(n);
            break;
          case "kopieren-neu" when zeileOk:
            journal.KopierenMitNeuerBelegnummer(n);
            break;
          // With a third word that parses as an integer, the value is stored first. Either way,
          // the current value is then printed, read with default 0. A third word that does not
          // parse fails both guards and reaches the default case.
          case "einstellung" when w.Length == 2 || w.Length == 3 && int.TryParse(w[2], out n):
          case "schalter" when w.Length == 2 || w.Length == 3 && int.TryParse(w[2], out n):
            fixed (byte* name = Encoding.UTF8.GetBytes(w[1] + "\0"))
            {
              bool schalter = w[0] == "schalter";
              if (w.Length == 3 && schalter)
                Module1.ECT_SpeichereEinstellungBool((sbyte*) name, n);
              else if (w.Length == 3)
                Module1.ECT_SpeichereEinstellungInt((sbyte*) name, n);
              Console.WriteLine(w[1] + " = " + (schalter ? Module1.ECT_HoleEinstellungBool((sbyte*) name, 0) : Module1.ECT_HoleEinstellungInt((sbyte*) name, 0)));
            }
            break;
          case "konten":
            Console.WriteLine($"Einnahmen: {Module1.ECT_AnzahlEinnahmenKonten()}, Ausgaben: {Module1.ECT_AnzahlAusgabenKonten()}, Betriebe: {Module1.ECT_AnzahlBetriebe()}, Bestandskonten: {Module1.ECT_AnzahlBestandskonten()}");
            break;
          // cent is only read when the call returns 1.
          case "saldo" when w.Length == 3 && int.TryParse(w[1], out n) && int.TryParse(w[2], out int jahr):
            int cent;
            Console.WriteLine(Module1.ECT_HoleBestandskontoSaldo(n, jahr, &cent) == 1 ? "Saldo: " + cent + " Cent" : "Kein Saldo für Konto " + n + " im Jahr " + jahr);
            break;
          // These unguarded cases come after the guarded ones for the same words, so they catch
          // only a missing, extra or out-of-range row number.
          case "bearbeiten":
          case "kopieren":
          case "kopieren-neu":
            Console.WriteLine("Keine Zeile: " + zeile);
            break;
          case "journal":
            journal.Zeige(Console.Out);
            break;
          case "speichern":
            // The document is saved to the path given at start, which is still pinned.
            Console.WriteLine(Module1.OnSaveDocument(dokument, (sbyte*) pfad) == 1 ? "Gespeichert." : "Nicht gespeichert.");
            break;
          default:
            Console.WriteLine("Unbekannter Befehl: " + zeile);
            break;
        }
      }
    }
    // The document is released only after the loop has ended, at end of input or ende.
    Module1.GebeFrei(dokument);
    return 0;
  }
}

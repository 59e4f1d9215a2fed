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
    if (args.Length != 1)
    {
      Console.Error.WriteLine("Aufruf: ECTBeispiel DATEI");
      return 2;
    }
    Console.WriteLine("Selbsttest: " + Module1.ECT_BridgeSelfTest());
    CEasyCashDocBridge* dokument = Module1.ErzeugeBridge();
    fixed (byte* pfad = Encoding.UTF8.GetBytes(args[0] + "\0"))
    {
      if (File.Exists(args[0]))
        NativerHost.OnOpenDocument((CEasyCashDoc*) dokument, (sbyte*) pfad);
      else
        Module1.OnNewDocument(dokument);
      JournalAnsicht journal = JournalEmbed.Einbetten(Module1.GetEngine(dokument));
      journal.Zeige(Console.Out);
      string zeile;
      while ((zeile = Console.ReadLine()) != null && zeile.Trim() != "ende")
      {
        string[] w = zeile.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (w.Length == 0 ? "" : w[0])
        {
          case "journal":
            journal.Zeige(Console.Out);
            break;
          case "speichern":
            Console.WriteLine(Module1.OnSaveDocument(dokument, (sbyte*) pfad) == 1 ? "Gespeichert." : "Nicht gespeichert.");
            break;
          default:
            Console.WriteLine("Unbekannter Befehl: " + zeile);
            break;
        }
      }
    }
    Module1.GebeFrei(dokument);
    return 0;
  }
}

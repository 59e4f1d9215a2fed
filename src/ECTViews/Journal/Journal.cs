using System;
using ECTEngine;

namespace ECTViews.Journal
{
  public static class JournalEmbed
  {
    public static void AktualisiereAlle(BuchungsDocument nurDokument) => throw new NotImplementedException();
  }

  public static class JournalHost
  {
    public static void AktualisiereOffenesJournal(BuchungsDocument nurDokument) => throw new NotImplementedException();
  }
}

using System;
using ECTEngine;

namespace ECTBridge
{
  internal static partial class Module1
  {
    internal static unsafe void aqj(ATL.CTime* b, int jahr, int monat, int tag, int stunde, int minute, int sekunde, int sommerzeit) => throw new NotImplementedException();

    internal static unsafe DateTime atv(ATL.CTime* b) => throw new NotImplementedException();

    internal static unsafe Buchung aul(CBuchung* pNative, Buchungsart art) => throw new NotImplementedException();

    internal static unsafe CBuchung* aum(Buchung b) => throw new NotImplementedException();

    internal static unsafe CDauerbuchung* aum(Dauerbuchung b) => throw new NotImplementedException();

    internal static unsafe void azx(CEasyCashDocBridge* b) => throw new NotImplementedException();
  }
}

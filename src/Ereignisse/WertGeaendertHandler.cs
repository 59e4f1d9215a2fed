/*
 * Declares an empty handler class with only a default constructor.
 */
namespace Ereignisse
{
  internal class WertGeaendertHandler
  {
    public WertGeaendertHandler ()
    {
    }
  }
}

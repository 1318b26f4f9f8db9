// Stand-in for Zenject's ZenjectException (the real library cannot run here): thrown for missing
// or ambiguous bindings and bad binding chains.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message)
            : base(message)
        {
        }

        public ZenjectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

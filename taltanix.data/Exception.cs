/*
 * Shadows System.Exception in this namespace, passing only the message through.
 */
using System;

namespace taltanix.data
{
    class Exception:System.Exception
    {
        public Exception(string message):base(message)
        {
        }
    }
}

using System;

namespace taltanix.data
{
    class Exception:System.Exception
    {
    }
}

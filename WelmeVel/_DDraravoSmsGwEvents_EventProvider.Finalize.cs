using System.Runtime.InteropServices;
namespace WelmeVel
{
    internal sealed partial class _DDraravoSmsGwEvents_EventProvider
    {
        /// <summary>
        /// Ends every subscription that is still advised and releases the connection point, under
        /// the same lock as add and remove.
        /// </summary>
        void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_DDraravoSmsGwEvents_SinkHelper pEventHelper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(pEventHelper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}

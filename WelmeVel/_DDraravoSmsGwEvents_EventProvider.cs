/*
 * Bridges a COM object's outgoing event interface to .NET events. The connection point for the
 * _DDraravoSmsGwEvents interface is found on the container passed to the constructor. For each
 * handler added to ConnectStatus, SendSmsResult, Recvsms or SendReport, a separate sink helper is
 * created, advised on that connection point and listed with its cookie. Removing a handler finds
 * its helper, unadvises it by cookie and drops it. The connection point is looked up on the first
 * add and released when the last helper of any event is removed; all adds and removes lock on the
 * provider instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.InteropServices.ComTypes;
namespace WelmeVel
{
    internal sealed partial class _DDraravoSmsGwEvents_EventProvider : _DDraravoSmsGwEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and reused by every Init call, including after the
        /// connection point has been released.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        // Keeps track of the sink helpers of added event handlers
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected, which holds before the first add and again after the last
        /// handler is removed. Each add accessor checks it to decide whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the connection point by the interface GUID and starts an empty helper list. It
        /// is only reached under the instance lock while m_ConnectionPoint is null, and the list is
        /// null whenever that holds, so no list with helpers is ever replaced.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pConnectionPoint = null;
            Guid DIID = typeof(_DDraravoSmsGwEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref DIID, out pConnectionPoint);
            m_ConnectionPoint = pConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public event _DDraravoSmsGwEvents_ConnectStatusEventHandler ConnectStatus
        {
            add
            {
                // The same lock on this guards all eight accessors, so adds and removes across the
                // four events never interleave on the list or the connection point.
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    // Each added handler gets its own helper and its own Advise cookie, even a
                    // handler added before: adding h twice gives two helpers and two cookies.
                    _DDraravoSmsGwEvents_SinkHelper pSinkHelper = new _DDraravoSmsGwEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(pSinkHelper, out cookie);
                    // Unadvise needs this cookie later to detach exactly this sink.
                    pSinkHelper.m_dwCookie = cookie;
                    // Combining with the helper's still-null field yields just value, so each
                    // helper carries one handler.
                    pSinkHelper.m_ConnectStatusDelegate = (_DDraravoSmsGwEvents_ConnectStatusEventHandler)System.Delegate.Combine(pSinkHelper.m_ConnectStatusDelegate, value);
                    // If Advise throws, the helper is never listed, and the finally block still
                    // releases the lock.
                    m_aEventSinkHelpers.Add(pSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }

            remove
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    // A null list means nothing was ever added or everything has been removed, so
                    // the remove does nothing.
                    if (!(m_aEventSinkHelpers == null))
                    {
                        int nCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        // Linear search over helpers of all four events; only those whose
                        // ConnectStatus field is set can match.
                        for (index = 0; index < nCount; index++)
                        {
                            _DDraravoSmsGwEvents_SinkHelper pEventHelper = (_DDraravoSmsGwEvents_SinkHelper)m_aEventSinkHelpers[index];
                            // If no helper matches, the remove does nothing and raises no error.
                            if ((pEventHelper.m_ConnectStatusDelegate != null) && (pEventHelper.m_ConnectStatusDelegate.Equals(value)))
                            {
                                // Only the first match is removed, so with h added twice one
                                // remove leaves one helper advised. The loop breaks right after,
                                // so the stale nCount and shifted indices are never used.
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(pEventHelper.m_dwCookie);
                                // nCount is the count before RemoveAt, so 1 means the list is now
                                // empty across all four events. Only then is the connection point
                                // released and both fields nulled, so the next add calls Init
                                // again.
                                if (nCount == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as ConnectStatus, but the handler is stored in and matched
        /// against the helper's SendSmsResult field.
        /// </summary>
        public event _DDraravoSmsGwEvents_SendSmsResultEventHandler SendSmsResult
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _DDraravoSmsGwEvents_SinkHelper pSinkHelper = new _DDraravoSmsGwEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(pSinkHelper, out cookie);
                    pSinkHelper.m_dwCookie = cookie;
                    pSinkHelper.m_SendSmsResultDelegate = (_DDraravoSmsGwEvents_SendSmsResultEventHandler)System.Delegate.Combine(pSinkHelper.m_SendSmsResultDelegate, value);
                    m_aEventSinkHelpers.Add(pSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }

            remove
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (!(m_aEventSinkHelpers == null))
                    {
                        int nCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (index = 0; index < nCount; index++)
                        {
                            _DDraravoSmsGwEvents_SinkHelper pEventHelper = (_DDraravoSmsGwEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if ((pEventHelper.m_SendSmsResultDelegate != null) && (pEventHelper.m_SendSmsResultDelegate.Equals(value)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(pEventHelper.m_dwCookie);
                                // Because nCount counts helpers of every event, a SendSmsResult
                                // removal releases the connection only when no handler of any
                                // event remains.
                                if (nCount == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same pattern, using the helper's Recvsms field; a Recvsms handler and a ConnectStatus
        /// handler never match each other on removal.
        /// </summary>
        public event _DDraravoSmsGwEvents_RecvsmsEventHandler Recvsms
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _DDraravoSmsGwEvents_SinkHelper pSinkHelper = new _DDraravoSmsGwEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(pSinkHelper, out cookie);
                    pSinkHelper.m_dwCookie = cookie;
                    pSinkHelper.m_RecvsmsDelegate = (_DDraravoSmsGwEvents_RecvsmsEventHandler)System.Delegate.Combine(pSinkHelper.m_RecvsmsDelegate, value);
                    m_aEventSinkHelpers.Add(pSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }

            remove
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (!(m_aEventSinkHelpers == null))
                    {
                        int nCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (index = 0; index < nCount; index++)
                        {
                            _DDraravoSmsGwEvents_SinkHelper pEventHelper = (_DDraravoSmsGwEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if ((pEventHelper.m_RecvsmsDelegate != null) && (pEventHelper.m_RecvsmsDelegate.Equals(value)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(pEventHelper.m_dwCookie);
                                if (nCount == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Same pattern, using the helper's SendReport field.
        /// </summary>
        public event _DDraravoSmsGwEvents_SendReportEventHandler SendReport
        {
            add
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _DDraravoSmsGwEvents_SinkHelper pSinkHelper = new _DDraravoSmsGwEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(pSinkHelper, out cookie);
                    pSinkHelper.m_dwCookie = cookie;
                    pSinkHelper.m_SendReportDelegate = (_DDraravoSmsGwEvents_SendReportEventHandler)System.Delegate.Combine(pSinkHelper.m_SendReportDelegate, value);
                    m_aEventSinkHelpers.Add(pSinkHelper);
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }

            remove
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    if (!(m_aEventSinkHelpers == null))
                    {
                        int nCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (index = 0; index < nCount; index++)
                        {
                            _DDraravoSmsGwEvents_SinkHelper pEventHelper = (_DDraravoSmsGwEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if ((pEventHelper.m_SendReportDelegate != null) && (pEventHelper.m_SendReportDelegate.Equals(value)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(pEventHelper.m_dwCookie);
                                if (nCount == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        /// <summary>
        /// Only casts and stores the container; no connection point is looked up until the first
        /// handler is added. An object that does not implement IConnectionPointContainer fails the
        /// cast here with InvalidCastException.
        /// </summary>
        public _DDraravoSmsGwEvents_EventProvider(object ContainerObject)
            : base()
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)ContainerObject;

        }

        /// <summary>
        /// Calls Finalize directly, then tells the garbage collector not to run the finalizer for
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

}

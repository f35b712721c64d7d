/*
 * Connects COM event notifications from a local backup component to ordinary .NET delegates. The
 * provider is built over an object exposing IConnectionPointContainer. The first handler added to
 * any of its twelve events looks up one shared connection point. Each add then creates a new sink
 * helper holding just that delegate, advises it on the connection point and records it. The COM
 * source calls the helper's interface methods, and each method forwards to the delegate the helper
 * holds, or does nothing when that field is null. Removing the handler of the last remaining
 * helper unadvises it and releases the connection point, so the next add starts over; all add and
 * remove work shares one lock on the provider.
 */
namespace LocalBackupLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Reflection;
    /// <summary>
    /// Each instance is one advised sink. ClassInterfaceType.None makes COM see only the
    /// implemented event interface, not an automatic class interface, and FHidden marks the type
    /// hidden in the type library. The provider sets exactly one delegate field per helper, but all
    /// fields are public, so other code in the assembly could set more.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _DAxLocalBackupEvents_SinkHelper : _DAxLocalBackupEvents {
        
        /// <summary>
        /// Null unless the provider's DoShowSchedule add accessor stored a handler here. The remove
        /// accessor finds this helper by comparing this field with Equals against the handler being
        /// removed.
        /// </summary>
        public _DAxLocalBackupEvents_DoShowScheduleEventHandler m_DoShowScheduleDelegate;
        
        /// <summary>
        /// Set only for helpers created by the OnCancel add accessor; the OnCancel remove accessor
        /// also matches helpers on this field.
        /// </summary>
        public _DAxLocalBackupEvents_OnCancelEventHandler m_OnCancelDelegate;
        
        /// <summary>
        /// Holds a BackupFinished handler, or null for helpers subscribed to any other event.
        /// </summary>
        public _DAxLocalBackupEvents_BackupFinishedEventHandler m_BackupFinishedDelegate;
        
        public _DAxLocalBackupEvents_BackupStartedEventHandler m_BackupStartedDelegate;
        
        public _DAxLocalBackupEvents_RestoreFinishedEventHandler m_RestoreFinishedDelegate;
        
        /// <summary>
        /// Like the fields above, null on every helper made for a different event.
        /// </summary>
        public _DAxLocalBackupEvents_RestoreStartedEventHandler m_RestoreStartedDelegate;
        
        public _DAxLocalBackupEvents_WizardPageChangedEventHandler m_WizardPageChangedDelegate;
        
        public _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler m_WizardButtonStateChangedDelegate;
        
        /// <summary>
        /// Its handler takes a ref argument, so it can hand a value back to the COM caller through
        /// the sink.
        /// </summary>
        public _DAxLocalBackupEvents_ConfirmDialogEventHandler m_ConfirmDialogDelegate;
        
        public _DAxLocalBackupEvents_WizardPageControlChangedEventHandler m_WizardPageControlChangedDelegate;
        
        public _DAxLocalBackupEvents_DoShowManageScheduleEventHandler m_DoShowManageScheduleDelegate;
        
        /// <summary>
        /// Its handler also takes a ref argument, through which it can pass a wait time back.
        /// </summary>
        public _DAxLocalBackupEvents_OnQueryWaitTimeEventHandler m_OnQueryWaitTimeDelegate;
        
        /// <summary>
        /// Token returned by Advise when the provider attached this helper. Unadvise needs this
        /// exact value to detach it, so it must stay unchanged while the helper is in the
        /// provider's list; it is 0 until Advise returns.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The source invokes this on every advised helper, including those made for other events,
        /// which ignore it. Example: subscribing BackupStarted and DoShowSchedule makes two
        /// helpers; raising DoShowSchedule calls both, and only the second runs a delegate.
        /// </summary>
        public void DoShowSchedule(string a) {
            if ((this.m_DoShowScheduleDelegate != null)) {
                this.m_DoShowScheduleDelegate(a);
            }
        }
        
        /// <summary>
        /// Same pattern with no arguments; helpers made for other events have a null field here and
        /// return at once.
        /// </summary>
        public void OnCancel() {
            if ((this.m_OnCancelDelegate != null)) {
                this.m_OnCancelDelegate();
            }
        }
        
        /// <summary>
        /// The three values reach the handler unchanged and in the same order; nothing is checked
        /// or converted.
        /// </summary>
        public void BackupFinished(int a, string b, bool c) {
            if ((this.m_BackupFinishedDelegate != null)) {
                this.m_BackupFinishedDelegate(a, b, c);
            }
        }
        
        /// <summary>
        /// Forwards the string untouched; a null string from the source reaches the handler as
        /// null.
        /// </summary>
        public void BackupStarted(string a) {
            if ((this.m_BackupStartedDelegate != null)) {
                this.m_BackupStartedDelegate(a);
            }
        }
        
        /// <summary>
        /// Mirrors BackupFinished, with the same int, string and bool arguments in the same order.
        /// </summary>
        public void RestoreFinished(int a, string b, bool c) {
            if ((this.m_RestoreFinishedDelegate != null)) {
                this.m_RestoreFinishedDelegate(a, b, c);
            }
        }
        
        /// <summary>
        /// Mirrors BackupStarted for the restore case.
        /// </summary>
        public void RestoreStarted(string a) {
            if ((this.m_RestoreStartedDelegate != null)) {
                this.m_RestoreStartedDelegate(a);
            }
        }
        
        /// <summary>
        /// Both enum values are passed straight through; no check is made that they differ or lie
        /// in range.
        /// </summary>
        public void WizardPageChanged(_WizardPageEnum a, _WizardPageEnum b) {
            if ((this.m_WizardPageChangedDelegate != null)) {
                this.m_WizardPageChangedDelegate(a, b);
            }
        }
        
        /// <summary>
        /// The unsigned value goes to the handler as is, without interpretation.
        /// </summary>
        public void WizardButtonStateChanged(uint a) {
            if ((this.m_WizardButtonStateChangedDelegate != null)) {
                this.m_WizardButtonStateChangedDelegate(a);
            }
        }
        
        /// <summary>
        /// c is passed on by reference, so a value the handler writes into it flows back to the COM
        /// caller. With no handler on this helper, c goes back exactly as it came in.
        /// </summary>
        public void ConfirmDialog(string a, int b, ref int c) {
            if ((this.m_ConfirmDialogDelegate != null)) {
                this.m_ConfirmDialogDelegate(a, b, ref c);
            }
        }
        
        /// <summary>
        /// Forwards the single enum value, with the same null-delegate guard as the other methods.
        /// </summary>
        public void WizardPageControlChanged(_WizardControlEnum a) {
            if ((this.m_WizardPageControlChangedDelegate != null)) {
                this.m_WizardPageControlChangedDelegate(a);
            }
        }
        
        /// <summary>
        /// Parameterless like OnCancel; it simply runs the stored handler when present.
        /// </summary>
        public void DoShowManageSchedule() {
            if ((this.m_DoShowManageScheduleDelegate != null)) {
                this.m_DoShowManageScheduleDelegate();
            }
        }
        
        /// <summary>
        /// Like ConfirmDialog, a handler can overwrite a through the ref argument and the caller
        /// sees the new value. Without a handler the value returns unchanged.
        /// </summary>
        public void OnQueryWaitTime(ref uint a) {
            if ((this.m_OnQueryWaitTimeDelegate != null)) {
                this.m_OnQueryWaitTimeDelegate(ref a);
            }
        }
        
        /// <summary>
        /// Internal, so helpers can only be created inside this assembly, and the provider creates
        /// them only in its add accessors. The cookie starts at 0 and every delegate starts null
        /// until the provider assigns one.
        /// </summary>
        internal _DAxLocalBackupEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_DoShowScheduleDelegate = null;
            this.m_OnCancelDelegate = null;
            this.m_BackupFinishedDelegate = null;
            this.m_BackupStartedDelegate = null;
            this.m_RestoreFinishedDelegate = null;
            this.m_RestoreStartedDelegate = null;
            this.m_WizardPageChangedDelegate = null;
            this.m_WizardButtonStateChangedDelegate = null;
            this.m_ConfirmDialogDelegate = null;
            this.m_WizardPageControlChangedDelegate = null;
            this.m_DoShowManageScheduleDelegate = null;
            this.m_OnQueryWaitTimeDelegate = null;
        }
    }
    
    internal sealed partial class _DAxLocalBackupEvents_EventProvider : _DAxLocalBackupEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Object passed to the constructor, used only by Init to look up the connection point; it
        /// is kept for the provider's whole life, so Init can run again after a full release.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Null before the first add and again after the last helper is removed; each add accessor
        /// checks it to decide whether Init must run first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// One entry per successful add, across all twelve events, in subscription order. It is set
        /// to null together with the connection point, and remove accessors then return early until
        /// an add runs Init again.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Always called under the provider lock from an add accessor, and only when
        /// m_ConnectionPoint is null.
        /// </summary>
        private void Init() {
            IConnectionPoint tmpConnectionPoint = null;
            // The interface ID of the event interface is built from a fixed byte array; the
            // container returns the connection point registered for that ID, which is where all
            // sinks attach.
            Guid tmpIID = new Guid(new byte[] {226, 86, 198, 68, 21, 5, 224, 17, 184, 142, 0, 29, 96, 175, 35, 34});
            // FindConnectionPoint reports failure as an exception. m_ConnectionPoint is then left
            // null, so a later add calls Init again.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            m_ConnectionPoint = tmpConnectionPoint;
            // A new empty list replaces the null left by a previous full release; any earlier
            // entries were already unadvised.
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        /// Adding the same handler twice creates two helpers and two advises, so it then runs twice
        /// per notification and needs two removes.
        /// </summary>
        public event _DAxLocalBackupEvents_DoShowScheduleEventHandler DoShowSchedule {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                // Locking the provider instance serialises every add and remove across all events,
                // so the list and the connection point change together.
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    // A new helper per subscription, not one shared helper, is what lets remove
                    // find a handler by its own cookie.
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    // Advise runs before the delegate is stored and before the helper enters the
                    // list. If it throws, neither happens, and a notification arriving in between
                    // finds a null field and is dropped.
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_DoShowScheduleDelegate = value;
                    // Recorded so a later remove can find the helper by its delegate and detach it
                    // with its cookie.
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    // Null means no helper is advised, because nothing was added yet or the last
                    // one was removed, so there is nothing to detach.
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    // The count is taken before removal and covers helpers of all events, not just
                    // this one.
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // The null test skips helpers made for other events. Delegate Equals
                        // compares target and method rather than reference, so a newly built
                        // delegate for the same method still matches.
                        if (tmpSinkHelper.m_DoShowScheduleDelegate != null && tmpSinkHelper.m_DoShowScheduleDelegate.Equals(value)) {
                            // The helper leaves the list before Unadvise, and the loop exits right
                            // after, so the shifted indices are never read.
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // Because count predates the removal, count > 1 means at least one
                            // helper remains. Example: with three helpers, removing one leaves two
                            // and the connection point stays.
                            if (count > 1) {
                                break;
                            }
                            // Reached only when count was 1, meaning the list is now empty; the
                            // connection point's COM reference is released and both fields are
                            // cleared, so the next add runs Init again.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        // Only the first match is removed per call; if nothing matches, the loop
                        // ends with no change.
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same add and remove pattern as DoShowSchedule, with the helper's OnCancel field holding
        /// the handler.
        /// </summary>
        public event _DAxLocalBackupEvents_OnCancelEventHandler OnCancel {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_OnCancelDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Even when only OnCancel handlers remain, the connection point is released only when
            // the very last helper of any event goes.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_OnCancelDelegate != null && tmpSinkHelper.m_OnCancelDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// The handler is stored in m_BackupFinishedDelegate, so only helpers made here forward
        /// BackupFinished calls.
        /// </summary>
        public event _DAxLocalBackupEvents_BackupFinishedEventHandler BackupFinished {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_BackupFinishedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Matching uses m_BackupFinishedDelegate; a helper holding the same method under
            // another event is never removed here.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_BackupFinishedDelegate != null && tmpSinkHelper.m_BackupFinishedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Each subscription again costs one Advise on the shared connection point.
        /// </summary>
        public event _DAxLocalBackupEvents_BackupStartedEventHandler BackupStarted {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_BackupStartedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Removing an unknown handler is harmless: the loop finds no match and the list stays
            // as it was.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_BackupStartedDelegate != null && tmpSinkHelper.m_BackupStartedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Lazily creates the connection point like every other add accessor, so subscribing to
        /// this event alone is enough to connect.
        /// </summary>
        public event _DAxLocalBackupEvents_RestoreFinishedEventHandler RestoreFinished {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_RestoreFinishedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Same count-before-removal rule: the connection is dropped only when this removal
            // empties the list.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_RestoreFinishedDelegate != null && tmpSinkHelper.m_RestoreFinishedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the handler in m_RestoreStartedDelegate of a newly advised helper.
        /// </summary>
        public event _DAxLocalBackupEvents_RestoreStartedEventHandler RestoreStarted {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_RestoreStartedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Returns immediately if the list was cleared by an earlier full release.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_RestoreStartedDelegate != null && tmpSinkHelper.m_RestoreStartedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// The handler later receives both enum values exactly as the sink forwards them.
        /// </summary>
        public event _DAxLocalBackupEvents_WizardPageChangedEventHandler WizardPageChanged {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_WizardPageChangedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Matching is by the WizardPageChanged field, so handlers of other events stay
            // attached.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_WizardPageChangedDelegate != null && tmpSinkHelper.m_WizardPageChangedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Each add creates a separate sink, even while other wizard events are already subscribed.
        /// </summary>
        public event _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler WizardButtonStateChanged {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_WizardButtonStateChangedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Unadvise uses the cookie recorded at add time for this specific helper.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_WizardButtonStateChangedDelegate != null && tmpSinkHelper.m_WizardButtonStateChangedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// A handler added here can write the ref value back to the COM caller through the sink. If
        /// several handlers are subscribed, each gets its own helper and its own call.
        /// </summary>
        public event _DAxLocalBackupEvents_ConfirmDialogEventHandler ConfirmDialog {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_ConfirmDialogDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Removing one ConfirmDialog handler leaves any other helpers advised and still able
            // to answer.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_ConfirmDialogDelegate != null && tmpSinkHelper.m_ConfirmDialogDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same lazy Init, Advise and record sequence, under the shared lock.
        /// </summary>
        public event _DAxLocalBackupEvents_WizardPageControlChangedEventHandler WizardPageControlChanged {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_WizardPageControlChangedDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // Stops after the first matching helper, leaving any duplicate subscription of the
            // same handler in place.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_WizardPageControlChangedDelegate != null && tmpSinkHelper.m_WizardPageControlChangedDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Handlers added here run with no arguments when the source raises the event.
        /// </summary>
        public event _DAxLocalBackupEvents_DoShowManageScheduleEventHandler DoShowManageSchedule {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_DoShowManageScheduleDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // The early return on a null list covers removal after a full release.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_DoShowManageScheduleDelegate != null && tmpSinkHelper.m_DoShowManageScheduleDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// As with ConfirmDialog, a handler can return a value through the ref argument, and every
        /// subscribed helper is called in turn.
        /// </summary>
        public event _DAxLocalBackupEvents_OnQueryWaitTimeEventHandler OnQueryWaitTime {
            add {
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                int dwCookie;
                lock (this) {
                    if (m_ConnectionPoint == null) {
                        Init();
                    }
                    tmpSinkHelper = new _DAxLocalBackupEvents_SinkHelper();
                    dwCookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out dwCookie);
                    tmpSinkHelper.m_dwCookie = dwCookie;
                    tmpSinkHelper.m_OnQueryWaitTimeDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            // If this is the last helper of any event, its removal also releases the connection
            // point.
            remove {
                int count;
                int index;
                _DAxLocalBackupEvents_SinkHelper tmpSinkHelper;
                lock (this) {
                    if (m_aEventSinkHelpers == null) {
                        return;
                    }
                    count = m_aEventSinkHelpers.Count;
                    index = 0;
                    while (index < count) {
                        tmpSinkHelper = (_DAxLocalBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (tmpSinkHelper.m_OnQueryWaitTimeDelegate != null && tmpSinkHelper.m_OnQueryWaitTimeDelegate.Equals(value)) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (count > 1) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// The cast throws if the object does not implement IConnectionPointContainer. No
        /// connection is made here; that waits for the first add.
        /// </summary>
        public _DAxLocalBackupEvents_EventProvider(object a) {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(a));
        }
        
        /// <summary>
        /// Reflection finds the non-public instance Finalize method on this object and invokes it
        /// directly.
        /// </summary>
        public void Dispose() {
            GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            // Suppressing finalization afterwards stops the garbage collector from running the
            // finalizer a second time.
            System.GC.SuppressFinalize(this);
        }
    }
}

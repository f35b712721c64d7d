using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using System.Threading.Tasks;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Messaging
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// This class implements a base component that receives messages
    /// </summary>
    public abstract class MessageReceiverBase : MarshalByRefObject, IMessageReceiver
    {
        /// <summary>
        /// Trace source
        /// </summary>
        protected readonly TraceSource TraceSource;

        /// <summary>
        /// Subscription properties
        /// </summary>
        private MessageSubscriptionProperties subscriptionProperties;

        /// <summary>
        /// Subscription prosessing task when the component is running
        /// </summary>
        private Task processSubsriptionsTask;

        /// <summary>
        /// Credential provider 
        /// </summary>
        /// <remarks>the variable is used to determine whether the AD credentials must be used when an appropriate client
        /// component manager is being obtained</remarks>
        private IJalderiaCredentialsProvider credentialsProvider;

        /// <summary>
        /// Notifies subscribers when messages are received
        /// </summary>
        public event EventHandler<ReceivedEventArgs> Received;
        /// <summary>
        /// Notifies subscribers when new subscription is created for a component host
        /// </summary>
        public event EventHandler<ConnectedEventArgs> Connected;
        /// <summary>
        /// Notifies subscribers when an existing subscription is removed for a component host
        /// </summary>
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Gets a collection of computers of which management consoles the receiver must subscribe to
        /// </summary>
        public abstract IEnumerable<Guid> SubscriptionComputerIds { get; }
        /// <summary>
        /// Gets the time interval between subscription operations
        /// </summary>
        public abstract TimeSpan SubscriptionInterval { get; }
        /// <summary>
        /// Gets a directory manager that provides information about how to access remote JALDERIA component hosts
        /// </summary>
        public abstract IJalderiaDirectoryManager DirectoryManager { get; }

        /// <summary>
        /// Current cliend sponsor for all requsts for message subscriptions and message receive invocations
        /// </summary>
        private readonly ClientSponsor clientSponsor = new ClientSponsor();
        /// <summary>
        /// Simulates a manual reset event that shows whether the component is running or not
        /// </summary>
        private ManualResetEventSlim stoppedEvent = new ManualResetEventSlim(true);
        /// <summary>
        /// Provides a blocking mechanism for subscription operations based on the computer id as a key
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> subscriptionsLatch = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Provides a single thread block mechanism for the operation when all subscriptions are being stopped
        /// </summary>
        private readonly ReaderWriterLock unsubscriptionLock = new ReaderWriterLock();
        /// <summary>
        /// Current subscriptions
        /// </summary>
        private ConcurrentDictionary<Guid, IMessageSubscription> subscriptions = new ConcurrentDictionary<Guid, IMessageSubscription>();
        /// <summary>
        /// Subscription ids that is based on the computer id as a key
        /// </summary>
        private ConcurrentDictionary<Guid, Guid> subscriptionIds = new ConcurrentDictionary<Guid, Guid>();

        /// <summary>
        /// Initializes a new instance of the MessageReceiverBase class
        /// </summary>
        /// <param name="traceSource">Trace source</param>
        /// <param name="subscriptionProperties">A set of message subscription properties</param>
        public MessageReceiverBase(TraceSource traceSource, MessageSubscriptionProperties subscriptionProperties)
        {
            // Both arguments are required; the base class never checks them for null later.
            if (traceSource == null)
                throw new ArgumentNullException("traceSource");
            if (subscriptionProperties == null)
                throw new ArgumentNullException("subscriptionProperties");

            TraceSource = traceSource;
            this.subscriptionProperties = subscriptionProperties;
        }

        /// <summary>
        /// Gets a flag that shows whether the component is running or not
        /// </summary>
        public bool IsRunning
        {
            get
            {
                // The event starts set, so a new receiver reports not running until Start resets
                // it.
                return !stoppedEvent.IsSet;
            }
        }

        /// <summary>
        /// Starts the component
        /// </summary>
        public virtual void Start()
        {
            TraceSource.TraceMessage(TraceEventType.Information, "try to start message receiver");

            // Locking on the instance serializes Start, Stop and Dispose, so only one subscription
            // loop can exist at a time.
            lock (this)
            {
                if (stoppedEvent.IsSet)
                {
                    // The reset must come before the task starts, because a set event would end
                    // the loop after its first pass.
                    stoppedEvent.Reset();
                    // LongRunning asks for a dedicated thread, since the loop spends most of its
                    // life blocked waiting for the interval.
                    processSubsriptionsTask = Task.Factory.StartNew(ProcessSubscriptions, TaskCreationOptions.LongRunning);
                    TraceSource.TraceMessage(TraceEventType.Information, "message receiver has been started successfully");
                }
                else
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "message receiver has been already started, nothing to do");
                }
            }
        }
        /// <summary>
        /// Stops the component
        /// </summary>
        public virtual void Stop()
        {
            TraceSource.TraceMessage(TraceEventType.Information, "try to stop message receiver");

            lock (this)
            {
                if (!stoppedEvent.IsSet)
                {
                    // Setting the event wakes the loop's interval wait, so it stops without
                    // waiting for the full interval.
                    stoppedEvent.Set();
                    // This blocks until the loop has run Unsubscribe, so all subscriptions are
                    // disposed when Stop returns. An exception that escaped the task is rethrown
                    // here as an AggregateException.
                    processSubsriptionsTask.Wait();
                    processSubsriptionsTask.Dispose();
                    TraceSource.TraceMessage(TraceEventType.Information, "message receiver has been stopped successfully");
                }
                else
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "message receiver is not running, nothing to do");
                }
            }
        }
        /// <summary>
        /// Subscription procedure
        /// </summary>
        private void ProcessSubscriptions()
        {
            TraceSource.TraceMessage(TraceEventType.Information, "subscription processing is started, message filter: {0}", this.subscriptionProperties.MessageFilter);

            // The do-while subscribes once at start-up without waiting. After that it runs once
            // per SubscriptionInterval until the event is set.
            do
            {
                Subscribe();
            }
            while (!stoppedEvent.Wait(SubscriptionInterval));

            TraceSource.TraceMessage(TraceEventType.Information, "subscription processing is stopped");

            try
            {
                // Unsubscribe runs on the loop thread after the last pass, so it never overlaps a
                // pass started by this loop.
                Unsubscribe();
            }
            catch (Exception e)
            {
                TraceSource.TraceException(TraceEventType.Error, e, "cannot delete all subscriptions");
            }
        }
        /// <summary>
        /// Subscribes on messages from remote JALDERIA component hosts
        /// </summary>
        protected virtual void Subscribe()
        {
            // Each computer is handled in parallel and its exceptions are caught here, so one
            // failing host does not stop the others.
            Parallel.ForEach(this.SubscriptionComputerIds, (computerId) =>
                {
                    // When Stop was requested during a pass, computers not yet reached are
                    // skipped.
                    if (stoppedEvent.IsSet)
                        return;

                    try
                    {
                        Subscribe(computerId);
                    }
                    catch (Exception e)
                    {
                        //1. filter out comminucation exceptions
                        if (e is RemotingException ||
                            e is SocketException  ||
                            (e is JalderiaException && e.InnerException != null  && e.InnerException.Message.StartsWith("System.Net.Sockets.SocketException")))
                            TraceSource.TraceException(TraceEventType.Warning, e, "cannot create subscription for computer id:{0}", computerId);
                        else
                            TraceSource.TraceException(TraceEventType.Error, e, "cannot create subscription for computer id:{0}", computerId);
                    }
                }
            );
        }
        /// <summary>
        /// Subscribes on messages from a remote JALDERIA component host
        /// </summary>
        /// <param name="computerId">Current computer identifier</param>
        protected virtual void Subscribe(Guid computerId)
        {
            // Reader lock: many per-computer subscriptions may run at once, but none overlaps
            // Unsubscribe, which takes the writer lock.
            unsubscriptionLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                //make a block to create a subscription one at a point
                if (!this.subscriptionsLatch.ContainsKey(computerId))
                {
                    // TryAdd returns false if another thread added first. The indexer below then
                    // reads whichever object won, so both threads lock the same one.
                    this.subscriptionsLatch.TryAdd(computerId, new object());
                }

                lock (this.subscriptionsLatch[computerId])
                {
                    IMessageSubscription subscription = null;
                    // An existing subscription is probed by pushing the current properties. A
                    // failure of that remote call is treated as a lost subscription.
                    if (this.subscriptions.TryGetValue(computerId, out subscription) && subscription != null)
                    {
                        try
                        {
                            //update subscription properties
                            subscription.Properties = subscriptionProperties;
                        }
                        catch (Exception e)
                        {
                            TraceSource.TraceException(TraceEventType.Information, e, "cannot update subscription properties for computer id:{0}", computerId);

                            // Only remoting proxies were registered with the sponsor, so only they
                            // are unregistered.
                            if (RemotingServices.IsTransparentProxy(subscription))
                            {
                                try
                                {
                                    var item = subscription as MarshalByRefObject;
                                    if (item != null)
                                        clientSponsor.Unregister(item);
                                }
                                catch (Exception e1)
                                {
                                    TraceSource.TraceException(TraceEventType.Information, e1, "cannot unregister subscription in the client sponsor, computer id:{0}", computerId);
                                }
                            }

                            // Handler exceptions are logged so the broken subscription is still
                            // dropped and rebuilt.
                            if (Disconnected != null)
                            {
                                try
                                {
                                    //fire the event to tell subscribers that the subscription is broken
                                    var disconnectArgs = new DisconnectedEventArgs(computerId);
                                    Disconnected(this, disconnectArgs);
                                }
                                catch (Exception e1)
                                {
                                    TraceSource.TraceException(TraceEventType.Error, e1, "cannot fire disconnected event, computer id:{0}", computerId);
                                }
                            }

                            // Clearing the reference makes the block below create a new
                            // subscription in the same pass.
                            subscription = null;
                        }
                    }

                    if (subscription == null)
                    {
                        //get access to remote JALDERIA component host
                        //re-subscribe on messages if the subscription was lost
                        var componentManager = this.DirectoryManager.GetComponentManager(computerId);
                        var remoteBus = componentManager.GetComponent(JalderiaComponentFlag.MessageBusComponent) as IMessageBus;

                        // ReceiveMessagesInternal takes this lock to check ids. Messages delivered
                        // while CreateSubscription runs therefore wait until the new id is
                        // recorded and are not rejected as unknown.
                        lock (this.subscriptions)
                        {
                            subscription = remoteBus.CreateSubscription(this, this.subscriptionProperties);
                            this.subscriptions[computerId] = subscription;
                            // The new id overwrites the old one, so messages that still carry the
                            // replaced subscription's id are answered with false.
                            this.subscriptionIds[computerId] = subscription.Id;
                        }

                        TraceSource.TraceMessage(TraceEventType.Information, "subscription is created for computer id:{0}, subscription id:{1}", computerId, subscription.Id);

                        //remoting infrustructure already has such subscription in its internal structures so we must distinguish raw objects from remoting
                        //transparent proxy objects
                        if (RemotingServices.IsTransparentProxy(subscription))
                        {
                            try
                            {
                                //register the object lifetime object in currentsponsor
                                var item = subscription as MarshalByRefObject;
                                if (item != null)
                                    clientSponsor.Register(item);
                            }
                            catch (Exception e)
                            {
                                TraceSource.TraceException(TraceEventType.Error, e, "cannot register subscription in the client sponsor, computer id:{0}", computerId);
                            }
                        }

                        // Connected fires for first-time subscriptions and for rebuilt ones alike.
                        if (Connected != null)
                        {
                            try
                            {
                                //fire the event to tell subscribers that new subscription has been added
                                var connectedArgs = new ConnectedEventArgs(computerId);
                                Connected(this, connectedArgs);
                            }
                            catch (Exception e)
                            {
                                TraceSource.TraceException(TraceEventType.Error, e, "cannot fire connected event, computer id:{0}", computerId);
                            }
                        }
                    }
                }
            }
            finally
            {
                unsubscriptionLock.ReleaseLock();
            }
        }

        /// <summary>
        /// Unsubscribes from all current subscriptions
        /// </summary>
        protected virtual void Unsubscribe()
        {
            // The writer lock waits for every per-computer subscription still in progress and
            // blocks new ones until cleanup ends.
            unsubscriptionLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // With no subscriptions, nothing is disposed or cleared.
                if (this.subscriptions.Count > 0)
                {
                    TraceSource.TraceMessage(TraceEventType.Information, "delete all subscriptions, subscription count: {0}", subscriptions.Count);
                    foreach (var subscription in this.subscriptions)
                    {
                        if (subscription.Value != null)
                        {
                            // Dispose failures are logged per computer, so the remaining
                            // subscriptions are still disposed.
                            try
                            {
                                subscription.Value.Dispose();
                            }
                            catch (Exception e)
                            {
                                TraceSource.TraceException(TraceEventType.Warning, e, "cannot delete subcription for computer id:{0}", subscription.Key);
                            }
                        }
                    }

                    // Clearing both maps makes the next Start create every subscription and latch
                    // anew.
                    this.subscriptions.Clear();
                    this.subscriptionsLatch.Clear();
                }
            }
            finally
            {
                unsubscriptionLock.ReleaseLock();
            }
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        public virtual void Dispose()
        {
            // Monitor locks are re-entrant, so the lock taken again inside Stop does not deadlock
            // here.
            lock (this)
            {
                try
                {
                    Stop();
                }
                catch (Exception e)
                {
                    TraceSource.TraceException(TraceEventType.Error, e, "error when message receiver is being stopped at object disposing");
                }
                // The event is disposed only after Stop has waited for the loop, which is the
                // event's last user.
                stoppedEvent.Dispose();
            }
        }

        /// <summary>
        /// Receives messages from the subscription
        /// </summary>
        /// <param name="subscriptionId">A subscription identifier</param>
        /// <param name="messages">Messages that have been delivered</param>
        /// <returns>True - if the active subscription with the specified identifier exists, false - otherwise</returns>
        public bool ReceiveMessages(Guid subscriptionId, IEnumerable<Message> messages)
        {
            // The remote message bus calls this. A false result tells the sender that the
            // subscription is unknown here.
            return ReceiveMessagesInternal(subscriptionId, messages);
        }

        /// <summary>
        /// Receives messages from the subscription
        /// </summary>
        /// <param name="subscriptionId">A subscription identifier</param>
        /// <param name="messages">Messages that have been delivered</param>
        /// <returns>True - if the active subscription with the specified identifier exists, false - otherwise</returns>
        protected virtual bool ReceiveMessagesInternal(Guid subscriptionId, IEnumerable<Message> messages)
        {
            bool isValidSubscriber = true;
            // Same lock as subscription creation, so an id being registered is seen once its
            // creation completes.
            lock (this.subscriptions)
            {
                // This scans all ids of current subscriptions, one per computer.
                isValidSubscriber = this.subscriptionIds.Values.Contains(subscriptionId);
            }

            if (isValidSubscriber)
            {
                //notify message subscribers about new messages
                if (this.Received != null)
                {
                    try
                    {
                        // Handlers run on the delivering caller's thread. Their exceptions are
                        // logged, and the call still returns true.
                        this.Received(this, new ReceivedEventArgs(messages));
                    }
                    catch (Exception e)
                    {
                        TraceSource.TraceException(TraceEventType.Error, e, "cannot fire the 'Received' event");
                    }
                }
            }
            else
            {
                TraceSource.TraceMessage(TraceEventType.Information, "messages from unrecognized subscription, the subscription shall be closed, id:{0}", subscriptionId);
            }

            return isValidSubscriber;
        }
    }
}

/*
 * Wraps a connection to an infrastructure server and hands out the SDK's object collections,
 * component managers and message receivers built on that connection. Callers get an instance only
 * through the static Connect overloads. All of them funnel into ConnectToInfrastructure, which
 * builds the connection info, connects, probes the directory manager component and only then runs
 * the private constructor. The constructor keeps the component manager and eagerly builds eight
 * collections; every other collection, setting, runner, manager and receiver is created on first
 * access and cached, and each collection gets this instance so it can reach those managers.
 * Message receivers start and stop either all together or per object kind, and CloseConnection
 * drops the connection and component manager references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.ObjectModel.Directory;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Events;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Notifications;
using Jalderia.Sdk.Rmb;
using Jalderia.Sdk.Searching;
using Jalderia.Sdk.Security;
using Jalderia.Sdk.Settings;
using Jalderia.Sdk.Storages;
using Jalderia.Sdk.Tasks;
using Jalderia.Sdk.VirtualizedSessions;


namespace Jalderia.Sdk
{
	public class Infrastructure
	{
		/// <summary>
		/// Shared by every instance and by the static connect path, so tracing works before any
		/// Infrastructure object exists.
		/// </summary>
		private static System.Diagnostics.TraceSource traceSource;

		/// <summary>
		/// Set by the constructor and cleared by CloseConnection; IsAvailable probes through it.
		/// </summary>
		private JalderiaInfrastructure infrastructure;

		/// <summary>
		/// Source of every component fetched by the manager getters; null after CloseConnection.
		/// </summary>
		private IJalderiaComponentManager componentManager;

		/// <summary>
		/// Cached directory manager component; PolicyManager and StorageManager cast this same
		/// object instead of requesting their own components.
		/// </summary>
		private IJalderiaDirectoryManager computerManager;

		private IJalderiaEventManager eventManager;

		private ITaskManager taskManager;

		private Jalderia.Common.Security.IJalderiaCredentialsManager credentialManager;

		private IEndpoints endpointsManager;

		private INotificationCollectors notificationCollectorsManager;

		private INotificationStreams notificationStreamsManager;

		/// <summary>
		/// The first eight collection fields are filled by the constructor, so their lazy getters
		/// only rebuild them if one was reset; the later ones start null.
		/// </summary>
		private ComputerCollection computers;

		private PolicyCollection policies;

		private StorageCollection storages;

		private TaskCollection tasks;

		/// <summary>
		/// Holds the collection most recently built by AllTasks and is replaced on every access of
		/// that property.
		/// </summary>
		private TaskCollection allTasks;

		private CredentialCollection credentials;

		private NotificationCollectorCollection notificationCollectors;

		private NotificationStreamCollection notificationStreams;

		private EndpointsCollection endpoints;

		private FileGroupCollection fileGroups;

		private VirtualizedSessionCollection virtualizedSessions;

		/// <summary>
		/// Receivers are built lazily by their properties, one per object kind, and reused by the
		/// start and stop methods.
		/// </summary>
		private ComputerMessageReceiver computerMessageReceiver;

		private CredentialMessageReceiver credentialMessageReceiver;

		private EndpointMessageReceiver endpointMessageReceiver;

		private NotificationCollectorMessageReceiver notificationCollectorMessageReceiver;

		private NotificationStreamMessageReceiver notificationStreamMessageReceiver;

		private PolicyMessageReceiver policyMessageReceiver;

		private PolicyRuleMessageReceiver policyRuleMessageReceiver;

		private StorageMessageReceiver storageMessageReceiver;

		private TaskMessageReceiver taskMessageReceiver;

		private RmbRunner rmbRunner;

		private InfrastructureSettings settings;

		public static System.Diagnostics.TraceSource TraceSource
		{
			get
			{
				if (traceSource == null)
				{
					// Named after the class's full type name, so trace configuration can target
					// it; messages below Information level are filtered out by default.
					traceSource = new System.Diagnostics.TraceSource(typeof(Infrastructure).FullName, System.Diagnostics.SourceLevels.Information);
				}
				return traceSource;
			}
		}

		public bool IsAvailable
		{
			get
			{
				// Any exception from the probe, including a null reference once CloseConnection
				// has cleared the field, is swallowed and reported as false rather than thrown.
				try
				{
					ThrowIfConnectionFailed(infrastructure.ComponentManager);
				}
				catch
				{
					return false;
				}
				return true;
			}
		}

		public ComputerCollection Computers
		{
			get
			{
				// Same lazy pattern for each public collection: build on first use with this
				// instance, trace and rethrow any construction failure, so the next access tries
				// again while the field is still null.
				if (computers == null)
				{
					try
					{
						computers = new ComputerCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create computer collection");
						// Keeps the field null so a failed build never leaves a half-built
						// collection cached.
						computers = null;
						throw;
					}
				}
				return computers;
			}
		}

		public PolicyCollection Policies
		{
			get
			{
				if (policies == null)
				{
					try
					{
						policies = new PolicyCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create policy collection");
						policies = null;
						throw;
					}
				}
				return policies;
			}
		}

		public StorageCollection Storages
		{
			get
			{
				if (storages == null)
				{
					try
					{
						storages = new StorageCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create storage collection");
						storages = null;
						throw;
					}
				}
				return storages;
			}
		}

		public FileGroupCollection FileGroups
		{
			get
			{
				if (fileGroups == null)
				{
					try
					{
						fileGroups = new FileGroupCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create file groups collection");
						fileGroups = null;
						throw;
					}
				}
				return fileGroups;
			}
		}

		public TaskCollection Tasks
		{
			get
			{
				if (tasks == null)
				{
					try
					{
						// The false flag builds the ordinary task view; AllTasks passes true for
						// the wider view.
						tasks = new TaskCollection(this, false);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create task collection");
						throw;
					}
				}
				return tasks;
			}
		}

		public CredentialCollection Credentials
		{
			get
			{
				if (credentials == null)
				{
					try
					{
						credentials = new CredentialCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create credential collection");
						throw;
					}
				}
				return credentials;
			}
		}

		public EndpointsCollection Endpoints
		{
			get
			{
				if (endpoints == null)
				{
					try
					{
						endpoints = new EndpointsCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create endpoints collection");
						throw;
					}
				}
				return endpoints;
			}
		}

		public NotificationCollectorCollection NotificationCollectors
		{
			get
			{
				if (notificationCollectors == null)
				{
					try
					{
						notificationCollectors = new NotificationCollectorCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create notification collectors collection");
						throw;
					}
				}
				return notificationCollectors;
			}
		}

		public NotificationStreamCollection NotificationStreams
		{
			get
			{
				if (notificationStreams == null)
				{
					try
					{
						notificationStreams = new NotificationStreamCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create notification streams collection");
						throw;
					}
				}
				return notificationStreams;
			}
		}

		public RmbRunner RmbRunner
		{
			get
			{
				if (rmbRunner == null)
				{
					try
					{
						// Unlike the collections, the runner receives the component manager and
						// trace source directly rather than this instance.
						rmbRunner = new RmbRunner(ComponentManager, TraceSource);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create RMB runner");
						throw;
					}
				}
				return rmbRunner;
			}
		}

		public InfrastructureSettings Settings
		{
			get
			{
				if (settings == null)
				{
					try
					{
						settings = new InfrastructureSettings(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create infrastructure settings");
						throw;
					}
				}
				return settings;
			}
		}

		public VirtualizedSessionCollection VirtualizedSessions
		{
			get
			{
				if (virtualizedSessions == null)
				{
					try
					{
						virtualizedSessions = new VirtualizedSessionCollection(this);
					}
					catch (Exception exception)
					{
						TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create virtualized session collection");
						throw;
					}
				}
				return virtualizedSessions;
			}
		}

		internal TaskCollection AllTasks
		{
			get
			{
				try
				{
					// Builds a fresh collection on every access with no cache check, so each read
					// reflects the current server state and costs a new construction.
					allTasks = new TaskCollection(this, true);
				}
				catch (Exception exception)
				{
					TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot create task collection");
					throw;
				}
				return allTasks;
			}
		}

		internal IJalderiaComponentManager ComponentManager
		{
			get
			{
				return componentManager;
			}
		}

		internal IJalderiaEventManager EventManager
		{
			get
			{
				if (eventManager == null)
				{
					// Component managers are fetched by flag from the component manager once and
					// cached; the cast assumes the returned component implements the expected
					// interface, or InvalidCastException is thrown.
					eventManager = (IJalderiaEventManager)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaEventManager);
				}
				return eventManager;
			}
		}

		internal IJalderiaDirectoryManager ComputerManager
		{
			get
			{
				if (computerManager == null)
				{
					computerManager = (IJalderiaDirectoryManager)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaDirectoryManager);
				}
				return computerManager;
			}
		}

		internal ITaskManager TaskManager
		{
			get
			{
				if (taskManager == null)
				{
					taskManager = (ITaskManager)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaTaskManager);
				}
				return taskManager;
			}
		}

		internal Jalderia.Common.Security.IJalderiaCredentialsManager CredentialManager
		{
			get
			{
				if (credentialManager == null)
				{
					credentialManager = (Jalderia.Common.Security.IJalderiaCredentialsManager)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaCredentialsManager);
				}
				return credentialManager;
			}
		}

		internal IEndpoints EndpointsManager
		{
			get
			{
				if (endpointsManager == null)
				{
					// Uses the directory manager flag, so the endpoints interface must be
					// implemented by the directory manager component.
					endpointsManager = (IEndpoints)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaDirectoryManager);
				}
				return endpointsManager;
			}
		}

		internal IJalderiaPolicyManager PolicyManager
		{
			get
			{
				// No separate component is requested here. The directory manager component must
				// also implement IJalderiaPolicyManager, or every access throws InvalidCastException.
				// The cast result is not cached, so it runs on each access.
				return (IJalderiaPolicyManager)ComputerManager;
			}
		}

		internal IJalderiaStorageManager StorageManager
		{
			get
			{
				// The same rule applies here: the directory manager component must also implement
				// IJalderiaStorageManager, or the cast throws.
				return (IJalderiaStorageManager)ComputerManager;
			}
		}

		internal INotificationCollectors NotificationCollectorManager
		{
			get
			{
				if (notificationCollectorsManager == null)
				{
					// Both notification managers come from the same notification manager flag but
					// are cached in separate fields, so each first access issues its own
					// GetComponent call.
					notificationCollectorsManager = (INotificationCollectors)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaNotificationManager);
				}
				return notificationCollectorsManager;
			}
		}

		internal INotificationStreams NotificationStreamManager
		{
			get
			{
				if (notificationStreamsManager == null)
				{
					notificationStreamsManager = (INotificationStreams)ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaNotificationManager);
				}
				return notificationStreamsManager;
			}
		}

		internal ComputerMessageReceiver ComputerMessageReceiver
		{
			get
			{
				if (computerMessageReceiver == null)
				{
					// Each receiver is created with this instance, so it can reach the collections
					// and managers above.
					computerMessageReceiver = new ComputerMessageReceiver(this);
				}
				return computerMessageReceiver;
			}
		}

		internal CredentialMessageReceiver CredentialMessageReceiver
		{
			get
			{
				if (credentialMessageReceiver == null)
				{
					credentialMessageReceiver = new CredentialMessageReceiver(this);
				}
				return credentialMessageReceiver;
			}
		}

		internal EndpointMessageReceiver EndpointMessageReceiver
		{
			get
			{
				if (endpointMessageReceiver == null)
				{
					endpointMessageReceiver = new EndpointMessageReceiver(this);
				}
				return endpointMessageReceiver;
			}
		}

		internal NotificationCollectorMessageReceiver NotificationCollectorMessageReceiver
		{
			get
			{
				if (notificationCollectorMessageReceiver == null)
				{
					notificationCollectorMessageReceiver = new NotificationCollectorMessageReceiver(this);
				}
				return notificationCollectorMessageReceiver;
			}
		}

		internal NotificationStreamMessageReceiver NotificationStreamMessageReceiver
		{
			get
			{
				if (notificationStreamMessageReceiver == null)
				{
					notificationStreamMessageReceiver = new NotificationStreamMessageReceiver(this);
				}
				return notificationStreamMessageReceiver;
			}
		}

		internal PolicyMessageReceiver PolicyMessageReceiver
		{
			get
			{
				if (policyMessageReceiver == null)
				{
					policyMessageReceiver = new PolicyMessageReceiver(this);
				}
				return policyMessageReceiver;
			}
		}

		internal PolicyRuleMessageReceiver PolicyRuleMessageReceiver
		{
			get
			{
				if (policyRuleMessageReceiver == null)
				{
					policyRuleMessageReceiver = new PolicyRuleMessageReceiver(this);
				}
				return policyRuleMessageReceiver;
			}
		}

		internal StorageMessageReceiver StorageMessageReceiver
		{
			get
			{
				if (storageMessageReceiver == null)
				{
					storageMessageReceiver = new StorageMessageReceiver(this);
				}
				return storageMessageReceiver;
			}
		}

		internal TaskMessageReceiver TaskMessageReceiver
		{
			get
			{
				if (taskMessageReceiver == null)
				{
					taskMessageReceiver = new TaskMessageReceiver(this);
				}
				return taskMessageReceiver;
			}
		}

		private Infrastructure(JalderiaInfrastructure jalderiaInfrastructure)
		{
			// Only the component manager is checked here; the connect path has already probed it,
			// so this guards direct misuse.
			if (jalderiaInfrastructure.ComponentManager == null)
			{
				throw new ArgumentNullException("jalderiaInfrastructure");
			}
			componentManager = jalderiaInfrastructure.ComponentManager;
			infrastructure = jalderiaInfrastructure;
			// These eight collections are built eagerly, so a constructor failure from any of them
			// makes the whole connection fail; file groups, virtualized sessions, settings and the
			// runner stay lazy.
			computers = new ComputerCollection(this);
			policies = new PolicyCollection(this);
			storages = new StorageCollection(this);
			tasks = new TaskCollection(this, false);
			credentials = new CredentialCollection(this);
			endpoints = new EndpointsCollection(this);
			notificationCollectors = new NotificationCollectorCollection(this);
			notificationStreams = new NotificationStreamCollection(this);
		}

		public static Infrastructure Connect(string address, int port)
		{
			// No credentials are passed, so the connection is made without explicit credentials
			// and credential validation is turned off, with the SecureOrInsecure mode.
			return ConnectToInfrastructure(address, port, "", "", "", SecurityMode.SecureOrInsecure);
		}

		public static Infrastructure Connect(string address, int port, SecurityMode securityMode)
		{
			SecurityMode securityMode2 = securityMode;
			return ConnectToInfrastructure(address, port, "", "", "", securityMode2);
		}

		/// <summary>
		/// Credentialed overload without a mode always forces SecurityMode.Secure, and logs any
		/// failure before rethrowing it.
		/// </summary>
		public static Infrastructure Connect(string address, int port, string domain, string username, string password)
		{
			try
			{
				return ConnectToInfrastructure(address, port, domain, username, password, SecurityMode.Secure);
			}
			catch (Exception exception)
			{
				TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "cannot connect to infrastructure");
				throw exception;
			}
		}

		/// <summary>
		/// Full overload; passing an empty or whitespace username still gives a connection without
		/// credentials.
		/// </summary>
		public static Infrastructure Connect(string address, int port, string domain, string username, string password, SecurityMode securityMode)
		{
			return ConnectToInfrastructure(address, port, domain, username, password, securityMode);
		}

		/// <summary>
		/// Requests the directory manager component as a connectivity probe: any exception from
		/// that call counts as a failed connection and is rethrown.
		/// </summary>
		private static void ThrowIfConnectionFailed(IJalderiaComponentManager componentManager)
		{
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "test connectivity");
			try
			{
				componentManager.GetComponent(JalderiaComponentFlag.JalderiaDirectoryManager);
				// A component manager that is reachable but not Running only produces a warning
				// trace; the connection is still treated as valid.
				if (componentManager.ComponentState != ComponentState.Running)
				{
					TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Warning, "Component Manager isn't in running state. Component state is {0}", new object[1]
					{
						componentManager.ComponentState.ToString()
					});
				}
			}
			catch (Exception exception)
			{
				TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, exception, "connection is failed");
				throw;
			}
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "connection has been validated successufully");
		}

		private static void ThrowIfAddressInvalid(string address)
		{
			// Rejects null, empty and whitespace-only addresses before any network work.
			if (string.IsNullOrWhiteSpace(address))
			{
				throw new ArgumentException("cannot be null or empty string", "address");
			}
		}

		private static Infrastructure ConnectToInfrastructure(string address, int port, string domain = "", string username = "", string password = "", SecurityMode securityMode = SecurityMode.SecureOrInsecure)
		{
			// Reads the file version of this SDK assembly from disk for the trace log.
			System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "JALDERIA SDK version : {0}", versionInfo.GetFileVersion_MonoFix());
			// The password is left out of this trace; domain and username are logged as given.
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "try to create connection, address:{0}, port:{1}, domain:{2}, username:{3}, securityMode:{4}", address, port, domain, username, securityMode);
			ThrowIfAddressInvalid(address);
			// A blank username means no credentials at all, and the domain and password are then
			// ignored; for example ("", "user", "") gives a credential with an empty domain, but
			// (" ", "", "pw") gives null.
			NetworkCredential credentials = string.IsNullOrWhiteSpace(username) ? null : new NetworkCredential
			{
				Domain = domain,
				UserName = username,
				Password = password
			};
			ConnectionInfo connectionInfo = new ConnectionInfo(address, credentials);
			connectionInfo.Port = port;
			SecurityMode? securityMode2 = securityMode;
			connectionInfo.SecurityMode = securityMode2;
			// Credentials are validated during Connect only when some were supplied.
			connectionInfo.ValidateCredentialsOnConnect = credentials != null;
			ConnectionInfo connectionInfo2 = connectionInfo;
			JalderiaInfrastructure jalderiaInfrastructure = new JalderiaInfrastructure(TraceSource);
			jalderiaInfrastructure.Connect(connectionInfo2);
			// Runs the probe before the constructor, so a caller never receives an instance whose
			// component manager failed to answer.
			ThrowIfConnectionFailed(jalderiaInfrastructure.ComponentManager);
			IJalderiaComponent component = jalderiaInfrastructure.ComponentManager.GetComponent(JalderiaComponentFlag.JalderiaDirectoryManager);
			string productInfo = component.ProductInfo;
			// ProductInfo may be null; the trace then shows "Unknown version" instead.
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "Product version : {0}", productInfo ?? "Unknown version");
			return new Infrastructure(jalderiaInfrastructure);
		}

		public void CloseConnection()
		{
			TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, "try to close connection");
			// Disconnects and clears both references, but cached managers, collections and
			// receivers keep their old objects; getters that still need a new component have no
			// component manager to ask.
			infrastructure.Disconnect();
			infrastructure = null;
			componentManager = null;
		}

		public IEnumerable<Event> GetEvents(SearchFilter<JalderiaEventField> filter)
		{
			// A filter is turned into the internal search form: a single filter copies its field,
			// operator and value, any other filter is treated as a multiple filter whose children
			// are converted recursively.
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}
			JalderiaSearchFilter<JalderiaEventField> jalderiaSearchFilter;
			if (filter is SingleFilter<JalderiaEventField>)
			{
				jalderiaSearchFilter = new JalderiaSearchFilter<JalderiaEventField>
				{
					field = (JalderiaEventField)filter.JalderiaSearchFilter.fieldId,
					filterOperator = filter.JalderiaSearchFilter.filterOperator,
					value = filter.JalderiaSearchFilter.value
				};
			}
			else
			{
				// A filter that is neither a single nor a multiple filter makes this cast throw
				// InvalidCastException.
				jalderiaSearchFilter = new JalderiaSearchFilter<JalderiaEventField>
				{
					junctionOperator = ((MultipleFilter<JalderiaEventField>)filter).JunctionOperator,
					filters = filter.JalderiaSearchFilter.filters.Select(ConvertFromBase).ToArray()
				};
			}
			return new EventCollection(this, jalderiaSearchFilter);
		}

		public IEnumerable<Event> GetEvents()
		{
			// Without a filter the event collection is built without search criteria.
			return new EventCollection(this);
		}

		public bool GetMessageReceiverStatus(ObjectMessaging obj)
		{
			bool storageMessageReceiverState;
			// Only storage receiver status is supported; every other object kind throws
			// ApplicationException naming the value.
			switch (obj)
			{
			default:
				throw new ApplicationException(string.Format("Object {0} type isn't supported", obj));
			case ObjectMessaging.Storage:
				// Reading the property creates the storage receiver if needed, so the call returns
				// false for a receiver never started rather than failing.
				storageMessageReceiverState = StorageMessageReceiver.IsRunning;
				break;
			}
			return storageMessageReceiverState;
		}

		/// <summary>
		/// Copies every field of a base filter and recurses into its child filters; a tree of a
		/// multiple filter holding two single filters yields one converted node with two converted
		/// leaves, while a null child list stays null.
		/// </summary>
		private JalderiaSearchFilter<JalderiaEventField> ConvertFromBase(SearchFilter baseFilter)
		{
			return new JalderiaSearchFilter<JalderiaEventField>
			{
				field = (JalderiaEventField)baseFilter.fieldId,
				filterOperator = baseFilter.filterOperator,
				value = baseFilter.value,
				junctionOperator = baseFilter.junctionOperator,
				filters = ((baseFilter.filters == null) ? null : baseFilter.filters.Select(ConvertFromBase).ToArray())
			};
		}

		public void StartMessageReciever()
		{
			// Starts every receiver in a fixed order, creating each one on first access; if one
			// Start throws, the ones after it are not started.
			ComputerMessageReceiver.Start();
			CredentialMessageReceiver.Start();
			EndpointMessageReceiver.Start();
			NotificationCollectorMessageReceiver.Start();
			NotificationStreamMessageReceiver.Start();
			PolicyMessageReceiver.Start();
			PolicyRuleMessageReceiver.Start();
			StorageMessageReceiver.Start();
			TaskMessageReceiver.Start();
		}

		public void StopMessageReciever()
		{
			// Stops receivers in the same order; a receiver that was never started is still
			// created here before Stop is called on it.
			ComputerMessageReceiver.Stop();
			CredentialMessageReceiver.Stop();
			EndpointMessageReceiver.Stop();
			NotificationCollectorMessageReceiver.Stop();
			NotificationStreamMessageReceiver.Stop();
			PolicyMessageReceiver.Stop();
			PolicyRuleMessageReceiver.Stop();
			StorageMessageReceiver.Stop();
			TaskMessageReceiver.Stop();
		}

		public void StartMessageReciever(ObjectMessaging obj)
		{
			// Starts only the receiver for the given kind; a value not listed here is ignored
			// without an error.
			switch (obj)
			{
			case ObjectMessaging.Storage:
				StorageMessageReceiver.Start();
				break;
			case ObjectMessaging.Computer:
				ComputerMessageReceiver.Start();
				break;
			case ObjectMessaging.Credential:
				CredentialMessageReceiver.Start();
				break;
			case ObjectMessaging.Endpoint:
				EndpointMessageReceiver.Start();
				break;
			case ObjectMessaging.NotificationCollector:
				NotificationCollectorMessageReceiver.Start();
				break;
			case ObjectMessaging.NotificationStream:
				NotificationStreamMessageReceiver.Start();
				break;
			case ObjectMessaging.Policy:
				PolicyMessageReceiver.Start();
				break;
			case ObjectMessaging.Task:
				TaskMessageReceiver.Start();
				break;
			case ObjectMessaging.PolicyRule:
				PolicyRuleMessageReceiver.Start();
				break;
			}
		}

		public void StopMessageReciever(ObjectMessaging obj)
		{
			// Mirrors the start switch: stops only the matching receiver, and any unlisted value
			// does nothing.
			switch (obj)
			{
			case ObjectMessaging.Storage:
				StorageMessageReceiver.Stop();
				break;
			case ObjectMessaging.Computer:
				ComputerMessageReceiver.Stop();
				break;
			case ObjectMessaging.Credential:
				CredentialMessageReceiver.Stop();
				break;
			case ObjectMessaging.Endpoint:
				EndpointMessageReceiver.Stop();
				break;
			case ObjectMessaging.NotificationCollector:
				NotificationCollectorMessageReceiver.Stop();
				break;
			case ObjectMessaging.NotificationStream:
				NotificationStreamMessageReceiver.Stop();
				break;
			case ObjectMessaging.Policy:
				PolicyMessageReceiver.Stop();
				break;
			case ObjectMessaging.Task:
				TaskMessageReceiver.Stop();
				break;
			case ObjectMessaging.PolicyRule:
				PolicyRuleMessageReceiver.Stop();
				break;
			}
		}
	}
}

using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Updater.Shared
{
    /// <summary>
    /// the base abstract class for UpdateChannelEngine
    /// </summary>
    public abstract class UpdateChannelEngineBase : IDisposable
    {
        /// <summary>
        /// raised when the update starts
        /// </summary>
        public abstract event EventHandler UpdateStarted;

        /// <summary>
        /// raised when the update completes
        /// </summary>
        public abstract event EventHandler UpdateCompleted;

        /// <summary>
        /// raised when the update progress section changes
        /// </summary>
        public abstract event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        /// <summary>
        /// start the process of checking update
        /// </summary>
        /// <param name="installedClientVersion">the version of client currently installed</param>
        /// <param name="installedProductVersion">the version of product currently installed</param>
        /// <param name="accountName">the application account name associated with the account subscription</param>
        /// <param name="entityId">the application entity id, different from framework entity id</param>
        /// <param name="buildType">the type of build, should just be a consistent name, e.g. "portal"</param>
        /// <param name="onBeforeUpdate">an action executed each time after a new update is acquired and prepared for installation</param>
        /// <param name="cancel">cancellation token to cancel loop for update activity</param>
        public abstract void CheckAndStartUpdateProcess(Version installedClientVersion, Version installedProductVersion,
            string accountName, string entityId, string buildType, Action onBeforeUpdate, CancellationToken cancel);

        /// <summary>
        /// check version to determine whether there is any update
        /// </summary>
        /// <param name="installedClientVersion">the version of client currently installed</param>
        /// <param name="installedProductVersion">the version of product currently installed</param>
        /// <param name="accountName">the application account name associated with the account subscription</param>
        /// <param name="entityId">the application entity id, different from framework entity id</param>
        /// <param name="buildType">the type of build, should just be a consistent name, e.g. "portal"</param>
        /// <returns>true if there is an update</returns>
        public abstract bool HasUpdate(Version installedClientVersion, Version installedProductVersion,
            string accountName, string entityId, string buildType);

        /// <summary>
        /// implement IDisposable
        /// </summary>
        public abstract void Dispose();
        
        /// <summary>
        /// constructor that associates this updater engine with a update server base URI
        /// indicating that the updates can be download from it
        /// also given the product name to help organize cached updates in default cache directory
        /// </summary>
        /// <param name="baseUri">the Uri of the base URI update server</param>
        /// <param name="productName">
        /// the product name as a unique variable for this updater engine to avoid conflicting
        /// there is usually only one product/component on one machine that needs auto-update
        /// so we can use a product name to differ them
        /// example: "valsafen-portal", "valsafen-altavista"
        /// it will create sub folders under current directory using it
        /// </param>
        protected UpdateChannelEngineBase(Uri baseUri, string productName)
        {
            // The product name must hold a non-space character because it separates one engine's
            // cached updates from another's. Contract.Assert is only compiled in when DEBUG or
            // CONTRACTS_FULL is defined, so other builds accept an empty or null name here.
            Contract.Assert(!string.IsNullOrWhiteSpace(productName), "product name must be provided as non-empty string to differ multiple updater engines");
            // The base URI is stored as given, and a null value is not rejected here.
            BaseUri = baseUri;
            ProductName = productName;
        }

        /// <summary>
        /// the Uri of the base URI update server
        /// </summary>
        public Uri BaseUri { get; }

        /// <summary>
        /// the product name as a unique variable for this updater engine to avoid conflicting
        /// there is usually only one product/component on one machine that needs auto-update
        /// so we can use a product name to differ them
        /// example: "valsafen-portal", "valsafen-altavista"
        /// it will create sub folders under current directory using it
        /// </summary>
        public string ProductName { get; }

        /// <summary>
        /// the static factory method to construct
        /// conceptually this is the true constructor because we need
        /// a new AppDomain to load the same assembly from the same file path
        /// so that it can be enabled to call Assembly.Load;
        /// otherwise, its GetType would not be available
        /// </summary>
        /// <param name="baseUri">the Uri of the base URI update server</param>
        /// <param name="productName">
        /// the product name as a unique variable for this updater engine to avoid conflicting
        /// there is usually only one product/component on one machine that needs auto-update
        /// so we can use a product name to differ them
        /// example: "valsafen-portal", "valsafen-altavista"
        /// it will create sub folders under current directory using it
        /// </param>
        /// <returns>a new instance of update client engine</returns>
        public static UpdateChannelEngineBase GetUpdateEngine(Uri baseUri, string productName)
        {
            // Each call creates its own domain named "UpdaterDomain", so calling it twice gives
            // two separate domains.
            var updaterDomain = AppDomain.CreateDomain("UpdaterDomain");
            // The library is looked up in the calling domain's base directory, not in the process
            // working directory, so it must ship beside the application.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.dll");
            // File.ReadAllBytes throws if the file is missing or cannot be read, and the factory
            // then fails before any engine is built.
            var content = File.ReadAllBytes(path);
            // The assembly is loaded from raw bytes rather than by path, so loading it does not
            // depend on the file's location after this point.
            var assembly = updaterDomain.Load(content);
            // Type.GetType by name returns null when the library has no type with this exact full
            // name, and Activator.CreateInstance then throws on the null type.
            var type = assembly.GetType("Updater.UpdateChannelEngine");
            // The two arguments select a public constructor taking a Uri and a string. The cast
            // throws InvalidCastException unless that type derives from UpdateChannelEngineBase.
            return (UpdateChannelEngineBase)Activator.CreateInstance(type, baseUri, productName);
        }
    }
}

/*
 * Describes this product's update channel: the base address given to the constructor, a name made
 * by appending BuildType to a fixed prefix, and the installed version read from this assembly;
 * PrepareForUpdate does nothing.
 */
using Updater.Shared;
using System;
using System.Diagnostics;
using System.Reflection;

public sealed class ProductUpdateChannel : UpdateChannelWrapper
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly Uri baseUri;

  public ProductUpdateChannel(Uri baseUri) {
    this.baseUri = baseUri;
  }

  public override string ProductName {
    get {
      return "SUpdateNotifier" + base.BuildType;
    }
  }

  public override Uri BaseUri {
    get {
      return baseUri;
    }
  }

  public override Version GetInstalledProductVersion() {
    return GetType().Assembly.GetName().Version;
  }

  public override void PrepareForUpdate() {
  }
}

/*
 * Declares a WCF service contract with two request/result operations that send an account cleanup
 * report and an account cloud retention policy report.
 */
namespace VALSAFEN.Contracts.Pelnotia.ServiceContracts
{
  using System;
  using System.ServiceModel;

  using DataContracts.EmailRelay;

  using Shared;

  [ServiceContract(Namespace = "dorbevex.com")]
  [EndpointIdentifier(
    "EmailRelay_CleanupNotificationService",
    EndpointIdentifierAttribute.SerializerTypes.XmlSerializer
  )]
  public interface ICleanupNotificationService
  {
    /// <summary>
    /// Each Action is a fixed string, so renaming a C# method leaves the message clients send
    /// unchanged.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/SendAccountCleanupReport")]
    SendAccountCleanupReportResult SendAccountCleanupReport(SendAccountCleanupReportRequest request);

    [OperationContract(Action = "dorbevex.com/SendAccountCloudRetentionPolicyReport")]
    SendAccountCloudRetentionPolicyReportResult SendAccountCloudRetentionPolicyReport(
      SendAccountCloudRetentionPolicyReportRequest request
    );
  }
}

/*
 * Lists activation failure codes as explicit uint values from 50000 to 50054. Every member except
 * the base carries human-readable text in a System.ComponentModel Description attribute.
 * ActivationError holds one of these as its major error, next to its minor and system numbers. The
 * values have gaps, so a raw number from elsewhere may match no member; check it with
 * Enum.IsDefined before looking up its text.
 */
using System.ComponentModel;

namespace FlexNet;

public enum ActivationErrors : uint
{
    /// <summary>
    /// The only member with no Description; every other code is this value plus a small offset,
    /// e.g. badParameter is 50000 + 1.
    /// </summary>
    baseError = 50000u,
    [Description("Error caused by an invalid parameter in the function.")]
    badParameter = 50001u,
    [Description("Insufficient memory.")]
    cantMalloc = 50002u,
    /// <summary>
    /// openError and closeError share the same description text, so mapping text back to a code
    /// cannot tell them apart; match on the numeric value instead.
    /// </summary>
    [Description("This is an internal error.")]
    openError = 50003u,
    [Description("This is an internal error.")]
    closeError = 50004u,
    [Description("Initialization of API failed.")]
    initFailed = 50005u,
    [Description("Generate activation request failed.")]
    activationRequestFailed = 50006u,
    [Description("Generate return request failed.")]
    returnRequestFailed = 50007u,
    [Description("Generate repair request failed.")]
    repairRequestFailed = 50008u,
    /// <summary>
    /// 50009 is skipped, so casting 50009 to this enum gives an unnamed value with no Description.
    /// </summary>
    [Description("Error when deleting a fulfillment record.")]
    deleteFailed = 50010u,
    [Description("No matching fulfillment record.")]
    cantFind = 50011u,
    [Description("Corrupt or incomplete trusted storage or ASR.")]
    internalError = 50012u,
    /// <summary>
    /// 50013 is skipped here.
    /// </summary>
    [Description("Invalid index parameter in API function that requires an index value.")]
    invalidIndex = 50014u,
    /// <summary>
    /// 50015 is skipped here.
    /// </summary>
    [Description("Specified ASR not found.")]
    noAsrFound = 50016u,
    [Description("Failed to add ASR to trusted storage.")]
    addAsrFailed = 50017u,
    /// <summary>
    /// sendReceiveFailed and processResponseFailed cover unspecified causes; more specific codes
    /// such as timedOut and connectionFailed come further down.
    /// </summary>
    [Description("Failed to send request or receive a response for an unspecified reason.")]
    sendReceiveFailed = 50018u,
    [Description("Failed to process response for an unspecified reason.")]
    processResponseFailed = 50019u,
    [Description("Response corrupted.")]
    unknownResponse = 50020u,
    [Description("This ASR has been activated. It can only be activated once so this request has been refused.")]
    asrAlreadyActivated = 50021u,
    /// <summary>
    /// 50022 is skipped between asrAlreadyActivated and this code; 50023 to 50029 form the short
    /// code group.
    /// </summary>
    [Description("Cannot perform requested action because there is an outstanding short code transaction. Only one short code transaction for a given alias can be in progress at any one time.")]
    shortCodePending = 50023u,
    [Description("Create a short code activation failure.")]
    shortCodeActivationFailed = 50024u,
    [Description("Create a short code repair failure.")]
    shortCodeRepairFailed = 50025u,
    [Description("Create a short code return failure.")]
    shortCodeReturnFailed = 50026u,
    [Description("Cancel a short code transaction failure.")]
    shortCodeCancelFailed = 50027u,
    [Description("Error while processing a short code response.")]
    shortCodeResponseFailed = 50028u,
    /// <summary>
    /// The Description puts two alternative causes on separate CRLF-broken lines, so displayed text
    /// spans three lines.
    /// </summary>
    [Description("ASR specified in short code function does not support short codes.\r\n" + "or\r\n" + "Short code ASR specified for use in embedded activation.")]
    shortCodeUnsupported = 50029u,
    [Description("Failed to load trusted storage or specified ASR.")]
    loadFailed = 50030u,
    [Description("Failed to disable fulfillment record in trusted storage.")]
    disableFailed = 50031u,
    [Description("The connection to the license server or Operations server timed out.")]
    timedOut = 50032u,
    [Description("The license server or Operations server did not have enough licenses to satisfy the activation request. Note that the license server will only provide licenses that can be served from a single fulfillment record.")]
    insufficientLIcenses = 50033u,
    [Description("Server does not support this request type. Normally this occurs when the request is corrupted.")]
    invalidRequestType = 50034u,
    [Description("The license server has no fulfillment records that match this request.")]
    noMatchingFulfillment = 50035u,
    [Description("The request is invalid.")]
    invalidRequest = 50036u,
    [Description("A return request has been sent to a license server that is not the one that served this fulfillment record.")]
    returnOutOfChain = 50037u,
    [Description("Return request rejected because maximum count will be exceeded. The maximum count records the original number of licenses in a fulfillment record on a license server.")]
    maximumCountExceeded = 50038u,
    [Description("Repair request rejected because the specified number of repairs have already been completed for this fulfillment record.")]
    insufficientRepairCount = 50039u,
    [Description("Error returned by the Operations server.")]
    operationsError = 50040u,
    [Description("Failed to connect to the license server or Operations server.")]
    connectionFailed = 50041u,
    [Description("Error with SSL certificate provided.")]
    sslError = 50042u,
    [Description("Return not allowed because it would orphan fulfillment records created from the fulfillment to be returned.")]
    returnIncomplete = 50043u,
    [Description("Error occurred during call to flxActCommonRepairLocalTrustedStorage.")]
    localRepair = 50044u,
    [Description("A FlexEnabled application has requested activation from a license server that uses an earlier version of fulfillment records.")]
    unsupportedRequestVersion = 50045u,
    [Description("A FlexEnabled application has received a response from a license server that contains a fulfillment record that it cannot process.")]
    unsupportedResponse = 50046u,
    [Description("Configuration Error.")]
    configurationError = 50047u,
    [Description("The requested operation cannot be completed because the fulfillment record has not been specified.")]
    noProductSet = 50048u,
    [Description("An error occurred while attempting to load or validate the TRIAL_PACK_IDS entry in an ASR.")]
    trialPackAsrError = 50049u,
    [Description("Virtualization Policy mismatch.")]
    virtualizationPolicyMismatch = 50050u,
    [Description("Virtual Interface Error.")]
    virtualInterface = 50051u,
    /// <summary>
    /// The three ServerQuery codes end the range; 50054 is the highest defined value.
    /// </summary>
    [Description("Failed to generate ServerQuery request.")]
    serverQueryGenReqError = 50052u,
    [Description("ServerQuery response processing failed.")]
    serverQueryResponseFailedError = 50053u,
    [Description("The specified fulfillment record not found.")]
    serverQueryFRNotFoundError = 50054u,
}

/*
 * Defines seven exception types for the activation steps, each deriving straight from Exception
 * with a parameterless and a message constructor. The wrappers throw them with the native
 * library's error description as the message, for example CreateClientException from the
 * ApplicationActivation constructor and SendRequestException from SendActivationRequest. Because
 * none of them derives from CommonLibraryException, a handler for that type does not catch these.
 */
using System;

#nullable enable

namespace FlexNet;

/// <summary>
/// Create Client Exception
/// </summary>
public class CreateClientException : Exception
{
    public CreateClientException() : base()
    {
    }

    /// <summary>
    /// Thrown when the native activation object cannot be created.
    /// </summary>
    public CreateClientException(string message) : base(message)
    {
    }
}

/// <summary>
/// Create Request Exception
/// </summary>
public class CreateRequestException : Exception
{
    public CreateRequestException() : base()
    {
    }

    /// <summary>
    /// Thrown by CreateRequest when the native request string cannot be built.
    /// </summary>
    public CreateRequestException(string message) : base(message)
    {
    }
}

/// <summary>
/// Send Request Exception
/// </summary>
public class SendRequestException : Exception
{
    public SendRequestException() : base()
    {
    }

    /// <summary>
    /// Thrown both for a failed send and for a failed product license specification lookup.
    /// </summary>
    public SendRequestException(string message) : base(message)
    {
    }
}

/// <summary>
/// ShortCodePending Exception
/// </summary>
public class ShortCodePendingException : Exception
{
    public ShortCodePendingException() : base()
    {
    }

    public ShortCodePendingException(string message) : base(message)
    {
    }
}

/// <summary>
/// ShortCodeGenerate Exception
/// </summary>
public class ShortCodeGenerateException : Exception
{
    public ShortCodeGenerateException() : base()
    {
    }

    public ShortCodeGenerateException(string message) : base(message)
    {
    }
}

/// <summary>
/// ShortCodeCancel Exception
/// </summary>
public class ShortCodeCancelException : Exception
{
    public ShortCodeCancelException() : base()
    {
    }

    public ShortCodeCancelException(string message) : base(message)
    {
    }
}

/// <summary>
/// Process Response Exception
/// </summary>
public class ProcessResponseException : Exception
{
    public ProcessResponseException() : base()
    {
    }

    /// <summary>
    /// Thrown by ProcessResponse when the native library rejects a response string.
    /// </summary>
    public ProcessResponseException(string message) : base(message)
    {
    }
}

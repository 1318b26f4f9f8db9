using System;

/// <summary>
/// Checks for a connection before an online action: online runs onSuccess; offline shows what the
/// message asks for and runs onFailed.
/// </summary>
public interface IInternetConnection
{
    bool IsInternetExists { get; }

    void CheckConnection(Action onSuccess, Action onFailed = null, LostInternetMessage message = default(LostInternetMessage));
}

/*
 * Contract for a Twitter proxy that requests access, reports access changes through an event and
 * sends messages.
 */
using System;

public interface ITwitterProxy
{
    event Action<bool> AccessChanged;

    void RequestAccess();

    void Send(string message);

    bool Access { get; }
    string Username { get; }
}

/*
 * A logger that discards every message and enumerates as an empty sequence, for use where a logger
 * is required but no output is wanted.
 */
using System.Collections;
using System.Collections.Generic;

public class NetworkNullLogger : INetworkLogger<NetworkLog>, IEnumerable<NetworkLog> {
    public void LogInfo(string text) {
    }

    public void LogError(string text) {
    }

    public void LogWarning(string text) {
    }

    public void ClearLog() {
    }

    public IEnumerator<NetworkLog> GetEnumerator() {
        yield break;
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}

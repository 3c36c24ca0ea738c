/*
 * One log entry holding a level, a message and the UTC time it was created. ToString gives
 * "time:[Level]message", so Warning with "lost" prints as the timestamp followed by
 * ":[Warning]lost".
 */
using System;
using UnityEngine;

public class NetworkLog {
    public enum LogLevel {
        Info, Warning, Error
    }

    public LogLevel Level { get; private set; }
    public string Message { get; private set; }
    public DateTime Time { get; private set; }

    public NetworkLog(LogLevel level, string message) {
        Level = level;
        Message = message;
        Time = DateTime.UtcNow;
    }

    private const string FORMAT = "{0}:[{1}]{2}";

    public override string ToString() {
        return string.Format(FORMAT, Time, Level.ToString(), Message);
    }
}

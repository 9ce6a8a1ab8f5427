/*
 * A log message pairs its text with a severity of Info, Warning or Error.
 */
namespace InControl {
    public struct LogMessage {
        public string text;
        public LogMessageType type;
    }

    public enum LogMessageType {
        Info,
        Warning,
        Error
    }
}

// Stand-in for the logging library Dotnet.Commons.Logging, which no package registry serves.
// It writes every message to System.Diagnostics.Trace under the logger's name.
namespace Dotnet.Commons.Logging
{
    using System.Diagnostics;

    /// <summary>
    /// A named logger.
    /// </summary>
    public interface ILog
    {
        void Trace(object message);

        void Info(object message);

        void Info(object message, System.Exception exception);

        void Warn(object message);

        void Warn(object message, System.Exception exception);

        void Error(object message, System.Exception exception);
    }

    /// <summary>
    /// Gives loggers by name.
    /// </summary>
    public static class LogFactory
    {
        public static ILog GetLogger(string name)
        {
            return new TraceLog(name);
        }

        private class TraceLog : ILog
        {
            private readonly string name;

            public TraceLog(string name)
            {
                this.name = name;
            }

            public void Trace(object message)
            {
                this.Write("TRACE", message, null);
            }

            public void Info(object message)
            {
                this.Write("INFO", message, null);
            }

            public void Info(object message, System.Exception exception)
            {
                this.Write("INFO", message, exception);
            }

            public void Warn(object message)
            {
                this.Write("WARN", message, null);
            }

            public void Warn(object message, System.Exception exception)
            {
                this.Write("WARN", message, exception);
            }

            public void Error(object message, System.Exception exception)
            {
                this.Write("ERROR", message, exception);
            }

            private void Write(string level, object message, System.Exception exception)
            {
                string text = level + " " + message + (exception == null ? string.Empty : " " + exception);
                System.Diagnostics.Trace.WriteLine(text, this.name);
            }
        }
    }
}

// Stand-in for MvvmCross (core): logging and value converters.
using System;
using System.Globalization;
using System.IO;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool IsLogLevelEnabled(MvxLogLevel logLevel);
        /// <summary>
        /// This Log returns nothing and takes no format arguments, unlike IMvxLog in MvvmCross,
        /// whose Log returns a bool and takes params format parameters for the message.
        /// </summary>
        void Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null);
    }

    /// <summary>Writes "[Level] message" lines to a writer (standard error unless given).</summary>
    public class MvxTextWriterLog : IMvxLog
    {
        private readonly TextWriter _writer;
        private readonly object _gate = new object();

        public MvxTextWriterLog() : this(Console.Error) { }

        public MvxTextWriterLog(TextWriter writer, MvxLogLevel minimumLevel = MvxLogLevel.Trace)
        {
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
            MinimumLevel = minimumLevel;
        }

        public MvxLogLevel MinimumLevel { get; set; }

        public bool IsLogLevelEnabled(MvxLogLevel logLevel) => logLevel >= MinimumLevel;

        public void Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null)
        {
            if (!IsLogLevelEnabled(logLevel)) return;
            var line = "[" + logLevel + "] " + messageFunc?.Invoke() + (exception == null ? "" : " " + exception);
            lock (_gate)
            {
                _writer.WriteLine(line);
                _writer.Flush();
            }
        }
    }

    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog log, string message) => log.Log(MvxLogLevel.Trace, () => message);
        public static void Debug(this IMvxLog log, string message) => log.Log(MvxLogLevel.Debug, () => message);
        public static void Info(this IMvxLog log, string message) => log.Log(MvxLogLevel.Info, () => message);
        public static void Warn(this IMvxLog log, string message) => log.Log(MvxLogLevel.Warn, () => message);
        public static void Error(this IMvxLog log, string message) => log.Log(MvxLogLevel.Error, () => message);
        public static void Error(this IMvxLog log, Exception exception, string message)
            => log.Log(MvxLogLevel.Error, () => message, exception);
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>Typed converter: the bound value is cast to TFrom (and back to TTo); a value that
    /// is not of the type throws InvalidCastException.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// A value that fails the cast throws from here; the MvvmCross converter catches the
        /// failure and returns MvxBindingConstant.UnsetValue instead.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert((TFrom)value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => ConvertBack((TTo)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}

// Stand-in for Xamarin.Android's Java bindings (Java.Lang, Java.IO, Java.Util, Java.Text, Java.Sql,
// Java.Interop): only the members the app calls, on plain .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable { }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// A Java peer on Android carries a JNI handle; here there is no peer and the handle is
        /// always zero.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence : IEnumerable<char> { int Length(); char CharAt(int index); }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
        public override string ToString() => value;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }
}

namespace Java.IO
{
    /// <summary>A path, as java.io.File.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    /// <summary>A moment as milliseconds since 1970 (UTC), as java.util.Date.</summary>
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long time) { Time = time; }
        public long Time { get; set; }
        internal DateTime Local => DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
        internal static long Of(DateTime local) => new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Local)).ToUnixTimeMilliseconds();
        public override string ToString() => Local.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
    }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default { get; } = new TimeZone();
        /// <summary>
        /// Java returns an IANA id such as "Europe/Paris". This returns TimeZoneInfo.Local.Id,
        /// which on Windows is a Windows zone name instead.
        /// </summary>
        public string ID => TimeZoneInfo.Local.Id;
    }

    public enum CalendarField { Era = 0, Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14 }

    /// <summary>Local calendar fields over a moment (months from 0), as java.util.Calendar.</summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime local = DateTime.Now;
        /// <summary>
        /// The zone argument is ignored; every calendar works in the machine's local time, starting
        /// at the current moment.
        /// </summary>
        public static Calendar GetInstance(TimeZone zone) => new Calendar();
        public long TimeInMillis { get => Date.Of(local); set => local = new Date(value).Local; }
        public Date Time { get => new Date(TimeInMillis); set => TimeInMillis = value.Time; }
        public void Clear() => local = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
        public int Get(CalendarField field) => field switch
        {
            CalendarField.Year => local.Year,
            CalendarField.Month => local.Month - 1,
            CalendarField.DayOfMonth => local.Day,
            CalendarField.HourOfDay => local.Hour,
            CalendarField.Minute => local.Minute,
            CalendarField.Second => local.Second,
            CalendarField.Millisecond => local.Millisecond,
            _ => 1,
        };
        public void Set(int year, int month, int day) => Set(year, month, day, local.Hour, local.Minute);
        public void Set(int year, int month, int day, int hourOfDay, int minute) =>
            local = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Local).AddMonths(month).AddDays(day - 1)
                .AddHours(hourOfDay).AddMinutes(minute).AddSeconds(local.Second).AddMilliseconds(local.Millisecond);
    }
}

namespace Java.Text
{
    public class ParseException : Java.Lang.Exception { public ParseException(string message) : base(message) { } }

    /// <summary>Java date patterns (the common letters) over .NET formatting, English month names.</summary>
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = pattern.Replace("a", "tt").Replace("EEEE", "dddd").Replace("EEE", "ddd").Replace("SSS", "fff"); }
        public Java.Util.Date Parse(string text)
        {
            // Java's lenient parse reads a date from the start of the text and may ignore what
            // follows. Here the trimmed text must match the translated pattern exactly, or
            // ParseException is thrown.
            if (DateTime.TryParseExact(text?.Trim(), pattern, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var d))
                return new Java.Util.Date(Java.Util.Date.Of(d));
            throw new ParseException("Unparseable date: \"" + text + "\"");
        }
        public string Format(Java.Util.Date date) => date.Local.ToString(pattern, CultureInfo.InvariantCulture);
    }
}

namespace Java.Sql
{
    /// <summary>java.sql.Date(year - 1900, month from 0, day): local midnight of that day.</summary>
    public class Date : Java.Util.Date
    {
        public Date(int year, int month, int day)
            : base(Of(new DateTime(1900 + year, 1, 1).AddMonths(month).AddDays(day - 1))) { }
        public Date(long time) : base(time) { }
    }
}

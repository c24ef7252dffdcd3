// Stand-in for the Visual Basic runtime, Microsoft.VisualBasic.dll, which Mono on Debian ships only
// as a reference assembly and NuGet serves without DateAndTime, Conversion or Devices for net48.
// It holds only the members that src/ViewAllData calls, each doing its work through System.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.VisualBasic
{
    public enum FirstDayOfWeek { Sunday = 1 }

    public enum FirstWeekOfYear { Jan1 = 1 }

    public sealed class DateAndTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }

        // Only the day interval: the whole days from Date1 to Date2.
        public static long DateDiff(string Interval, object Date1, object Date2, FirstDayOfWeek DayOfWeek, FirstWeekOfYear WeekOfYear)
        {
            // Any other interval throws here, unlike the Visual Basic runtime, which also counts
            // years, months, weeks, hours, minutes and seconds.
            if (Interval != "d")
                throw new ArgumentException("Interval");
            return (long)((DateTime)Date2 - (DateTime)Date1).TotalDays;
        }
    }

    public sealed class Conversion
    {
        // The number that the string starts with, 0 when none.
        public static double Val(string InputStr)
        {
            // Hex and octal prefixes, exponents and spaces between digits are not read here,
            // though the runtime's Val reads them all.
            Match match = Regex.Match(InputStr ?? "", @"^\s*[-+]?\d*\.?\d+");
            return match.Success ? double.Parse(match.Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }
    }
}

namespace Microsoft.VisualBasic.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StandardModuleAttribute : Attribute
    {
    }

    public sealed class Conversions
    {
        public static string ToString(object Value)
        {
            return Value == null ? null : Value.ToString();
        }
    }

    public sealed class Operators
    {
        // Nothing compares as the empty string.
        public static int CompareString(string Left, string Right, bool TextCompare)
        {
            // Text comparison here ignores only case, while the Visual Basic runtime also ignores
            // character width and kana type.
            StringComparison comparison = TextCompare ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
            return Math.Sign(string.Compare(Left ?? "", Right ?? "", comparison));
        }
    }

    public sealed class ProjectData
    {
        [ThreadStatic]
        private static Exception m_projectError;

        public static void SetProjectError(Exception ex)
        {
            m_projectError = ex;
        }

        public static void ClearProjectError()
        {
            m_projectError = null;
        }
    }
}

namespace Microsoft.VisualBasic.Devices
{
    public class Computer
    {
        public MyServices.FileSystemProxy FileSystem { get; } = new MyServices.FileSystemProxy();

        public MyServices.RegistryProxy Registry { get; } = new MyServices.RegistryProxy();
    }
}

namespace Microsoft.VisualBasic.MyServices
{
    public class FileSystemProxy
    {
        public bool FileExists(string file)
        {
            return File.Exists(file);
        }

        public StreamReader OpenTextFileReader(string file)
        {
            return new StreamReader(file);
        }
    }

    public class RegistryProxy
    {
        public Microsoft.Win32.RegistryKey LocalMachine
        {
            get { return Microsoft.Win32.Registry.LocalMachine; }
        }
    }
}

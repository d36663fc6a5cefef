// The host's part: puts the ZenveZa app on the stand-in device (stubs/Android), starts its launcher
// activity and lets the device's user work it line by line from standard input, showing the screen
// after each input.  dotnet run --project example/ZenveZa.Device -- <data folder>
using System;
using System.Globalization;
using System.IO;
using Android.StandIn;
using Device = global::Android.StandIn.Device;

public static class Program
{
    /// <summary>
    /// The list of inputs, printed once at start and again after an input that lacks an argument or
    /// is unknown.
    /// </summary>
    const string Help = "inputs: screen | type <viewId> <text> | tap <viewId> [<row>] | item <viewId> <position> | menu <itemId> | "
        + "answer <button text> | date <yyyy-mm-dd> | camera [<jpeg path>] | gps <lat> <lon> | alarm | back | quit";

    public static int Main(string[] args)
    {
        // The data folder is the first argument or "zenveza-data" under the working directory,
        // made absolute before the device starts with it.
        var folder = Path.GetFullPath(args.Length > 0 ? args[0] : "zenveza-data");
        Console.WriteLine("ZenveZa on the stand-in device; data folder " + folder);
        Console.WriteLine(Help);
        Device.Start(typeof(ZenveZa.Droid.Views.BaseView).Assembly, folder);
        Console.WriteLine(Device.Screen());
        string line;
        // Input ends at the end of standard input or at "quit"; either way Device.Quit runs once
        // after the loop.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            // The first word picks the input, case-insensitively; rest is everything after it,
            // trimmed, so "Tap btn_Save 2" gives word "tap" and rest "btn_Save 2".
            var word = line.Split(' ', 2)[0].ToLowerInvariant();
            var rest = line.Length > word.Length ? line.Substring(word.Length).Trim() : "";
            // "quit" is checked before the echo, so nothing is echoed and no screen is shown for
            // it.
            if (word == "quit") break;
            Console.WriteLine("> " + line);
            // Only input errors are caught and shown after "!"; any other exception ends the
            // program. The screen is shown after every input, even one that failed.
            try { Do(word, rest); }
            catch (Exception e) when (e is DeviceInputException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // parts[0] or parts[1] past the end means the input had too few words, so the help
                // text is shown instead of the exception's message.
                Console.WriteLine("! " + (e is IndexOutOfRangeException ? "missing argument; " + Help : e.Message));
            }
            Console.WriteLine(Device.Screen());
        }
        Device.Quit();
        Console.WriteLine("(quit)");
        return 0;
    }

    static void Do(string word, string rest)
    {
        // At most two parts: the second holds the rest of the text, spaces included, so "type
        // txt_Name John Smith" types "John Smith".
        var parts = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var d = CultureInfo.InvariantCulture;
        switch (word)
        {
            case "screen": break;
            case "type": Device.Type(parts[0], parts.Length > 1 ? parts[1] : ""); break;
            // Without a row number the tap gets null.
            case "tap": Device.Tap(parts[0], parts.Length > 1 ? int.Parse(parts[1], d) : null); break;
            case "item": Device.Item(parts[0], int.Parse(parts[1], d)); break;
            case "menu": Device.Menu(parts[0]); break;
            // answer and camera take the whole rest, so a button text or a file path may contain
            // spaces; camera with nothing after it passes null.
            case "answer": Device.Answer(rest); break;
            case "date": Device.Date(DateTime.ParseExact(parts[0], "yyyy-MM-dd", d)); break;
            case "camera": Device.Camera(rest == "" ? null : rest); break;
            case "gps":
                // gps needs two numbers in invariant culture, such as "gps 52.5 13.4"; any further
                // words are ignored.
                var ll = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Device.Gps(double.Parse(ll[0], d), double.Parse(ll[1], d));
                break;
            case "alarm": Device.Alarm(); break;
            case "back": Device.Back(); break;
            // Unknown words throw DeviceInputException, which Main catches and reports.
            default: throw new DeviceInputException("unknown input \"" + word + "\"; " + Help);
        }
    }
}

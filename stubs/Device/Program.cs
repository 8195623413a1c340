// Phone stand-in: the start of the program. It starts the app on the phone and reads the user's touches
// and keys from standard input (tap NAME|TEXT, type NAME TEXT, enter NAME, back, camera FILE, wait SECONDS,
// screen, quit), printing the screen after each command and after each navigation.
// Settings: --properties FILE --wifi NAME --inches N --width DP --height DP --camera granted|denied --timeout S
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace DeviceStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            var settings = new PhoneSettings();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--properties": settings.PropertiesFile = value; break;
                    case "--wifi": settings.WiFiName = value; break;
                    case "--inches": settings.ScreenInches = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--width": settings.Width = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--height": settings.Height = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--camera": settings.CameraGranted = value != "denied"; break;
                    case "--timeout": settings.TimeoutSeconds = double.Parse(value, CultureInfo.InvariantCulture); break;
                    default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
                }
            }
            var phone = new Phone(settings);
            phone.Start(() => new FendaVik.App());
            Console.Write(phone.Screen());
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!phone.Closed && !lines.IsCompleted)
            {
                if (lines.TryTake(out string command, 100))
                {
                    Console.WriteLine("> " + command);
                    try
                    {
                        Console.Write(phone.Command(command));
                    }
                    catch (Exception e) when (e is PhoneException || e is ArgumentException || e is FormatException || e is System.IO.IOException)
                    {
                        Console.WriteLine("?? " + e.Message);
                    }
                }
                else if (phone.Changed && phone.Loop.IsIdle)
                    Console.Write(phone.Screen());
            }
            if (!phone.Closed)
                phone.Quit();
            return 0;
        }
    }
}

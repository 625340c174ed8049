// The device program: plays Android for the app (stubs/Android) and shows its screen as text.
// Commands on standard input: tap N, type N TEXT, pull, back, sleep, resume, push CHAPTER OBJECTID,
// scroll N, scan CODE, screen, quit.
using System;
using System.Reflection;

namespace Android.Device
{
    static class Program
    {
        static void Main(string[] args)
        {
            // "--push CHAPTER OBJECTID": the app is not running and its notification is tapped, so it
            // starts with the push's extras.
            var push = Array.IndexOf(args, "--push");
            var device = new Device(Assembly.Load(args.Length > 0 && push != 0 ? args[0] : "Loyalty.Mobile.JALLEVIO.Droid"));
            // Each screen ends with an empty line.
            Console.WriteLine(device.Start(push >= 0 ? (args[push + 1], args[push + 2]) : default) + Environment.NewLine);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                if (line.Trim().Length > 0)
                    Console.WriteLine(device.Run(line.Trim()) + Environment.NewLine);
        }
    }
}

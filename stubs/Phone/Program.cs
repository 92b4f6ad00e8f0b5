// Stand-in for the phone: starts the app, prints its screen, and plays the user from standard input,
// one command a line (see Phone.Help); the end of the input quits.
using System;

namespace EvnoTor.Routes.Stubs.Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = Phone.Start(Console.Out);
            Console.WriteLine(phone.Screen());
            for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";)
            {
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine($"\n> {line}");
                try
                {
                    phone.Run(line);
                    Console.WriteLine(phone.Screen());
                }
                catch (ArgumentException e) { Console.WriteLine(e.Message); }
                catch (Exception e) { Console.WriteLine($"CRASH {e.GetType().Name}: {e.Message}\n{phone.Screen()}"); }
            }
        }
    }
}

// Starts the assessment scene on the stand-in engine and runs it from commands on standard input,
// one a line, printing the clinician's panel and the headset after each.
using System;

public static class Program
{
    public static void Main()
    {
        Session session = Session.Start();
        Console.Write(session.Report());
        string line;
        while (!session.Ended && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(session.Do(line));
        }
    }
}

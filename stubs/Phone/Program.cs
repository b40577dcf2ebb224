// The stand-in phone's start: it starts the Google services' stand-in and points the phone's
// network at it, starts the app, prints the screen, then reads the user's actions from standard
// input, one a line, and prints the screen after each. At the end the app closes.
using System;
using GoogleApis;

namespace WindowsPhone
{
    public static class Program
    {
        public static int Main()
        {
            using (ApiServer server = ApiServer.Start())
            {
                PhoneNetwork.PointAt(server.BaseUrl);
                return Run();
            }
        }

        static int Run()
        {
            try
            {
                Phone phone = Phone.Start();
                phone.Run();
                phone.Print(Console.Out);
                string line;
                while (!phone.Closed && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "")
                    {
                        continue;
                    }
                    Console.WriteLine("> " + line);
                    phone.Do(line);
                    phone.Run();
                    if (!phone.Closed)
                    {
                        phone.Print(Console.Out);
                    }
                }
                if (!phone.Closed)
                {
                    phone.Close();
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[phone] the app has stopped: " + ex);
                return 1;
            }
        }
    }
}

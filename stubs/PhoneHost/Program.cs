// Stand-in for the phone: reads the user's commands from standard input, one a line.
using System;

namespace PhoneHost
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var phone = new Phone();
            phone.Start();
            string command;
            while ((command = Console.ReadLine()) != null)
            {
                phone.Run(command);
            }
            phone.Close();
        }
    }
}

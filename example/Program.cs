/*
 * Prints a new random password and its MD5 for the username in args[1], then calls SendPass with
 * the address, username and password.
 */
namespace Utilities
{
    using System;

    // Usage: <e-mail address> <username>
    class Program
    {
        static void Main(string[] args)
        {
            var password = Extra.randomPassword();
            // Fewer than two arguments throw IndexOutOfRangeException here.
            Console.WriteLine("Username: " + args[1]);
            Console.WriteLine("Password: " + password);
            Console.WriteLine("MD5: " + Extra.ToMD5(password));
            Extra.SendPass(args[0], args[1], password);
        }
    }
}

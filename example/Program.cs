/*
 * Prints the locator's version and each server it finds, then lists the catalogs on the server
 * named by the first argument.
 */
using System;

class Program
{
    static void Main(string[] args)
    {
        var locator = new SQLServerLocator.ServerLocator();
        Console.WriteLine(locator.GetVersion());
        foreach (string server in locator.GetServers())
        {
            Console.WriteLine("Server: " + server);
        }
        // User and password are read only when three or more arguments are given; with fewer, both
        // stay null.
        string user = args.Length > 2 ? args[1] : null;
        string password = args.Length > 2 ? args[2] : null;
        foreach (string catalog in locator.GetCatalogs(args[0], user, password))
        {
            Console.WriteLine("Catalog: " + catalog);
        }
    }
}

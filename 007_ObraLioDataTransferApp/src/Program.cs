/*
 * Console entry point that copies data from one account to another: it checks four arguments,
 * starts the client core, then runs a TransferManager whose operation messages go straight to the
 * console.
 */
using System;
using VALSAFEN.Client.Core.Init;

namespace ObraLio.DataTransfer.App
{
  internal class Program
  {
    private static void Main(string[] args)
    {
      if (args.Length != 4)
      {
        Console.WriteLine("Usage: sourceUsername sourcePassword destinationUsername destinationPassword");
        Console.ReadLine();
        return;
      }

      // Usernames are compared ignoring case, so "Ann" and "ann" count as the same account and
      // stop the run.
      if (args[0].Equals(args[2], StringComparison.OrdinalIgnoreCase))
      {
        Console.WriteLine("Source account cannot be equal to destination account");
        Console.ReadLine();
        return;
      }

      var sourceUsername = args[0];
      var sourcePassword = args[1];
      var destinationUsername = args[2];
      var destinationPassword = args[3];

      // The client core starts as the other client programs start it.
      Design.Mode = false;
      Bootstrapper.SetupLogger();
      Bootstrapper.SetupDatabase();
      Bootstrapper.SetupWeb();

      var manager = new TransferManager();
      manager.OnOperation += Console.WriteLine;

      // TransferData runs only when Init returns true; its exceptions are printed, not rethrown.
      if (manager.Init(sourceUsername, sourcePassword, destinationUsername, destinationPassword))
        try
      {
        Console.WriteLine(manager.TransferData());
      }
      catch (Exception exception)
      {
        Console.WriteLine(exception);
      }
      else
        Console.WriteLine("Could not init Transfer Manager");

      // Every exit path waits for Enter before closing.
      Console.ReadLine();
    }
  }
}

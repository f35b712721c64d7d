/*
 * Interfaces for objects that expose their logger and for loggers that carry a name.
 */
namespace Operations.Logger
{
  public interface ILogged
  {
    ILog Log
    {
      get;
    }
  }

  public interface INamedLog : ILog
  {
    string Name
    {
      get;
    }
  }
}

/*
 * Stores a pass/fail flag at construction; With throws an exception of the caller's chosen type
 * carrying the message only when failed, otherwise does nothing.
 */
using System;

public class Act
{
    private readonly bool failed;
    internal Act(bool failed)
    {
        this.failed = failed;
    }
    public void With<TException>(string message) where TException : Exception
    {
        bool passed = !failed;
        if (!passed)
        {
            Type exceptionType = typeof(TException);
            object[] arguments = new object[1];
            arguments[0] = message;
            // Activator needs a public TException constructor taking one string; without one, this
            // call throws MissingMethodException instead.
            throw (TException)Activator.CreateInstance(exceptionType, arguments);
        }
    }
}

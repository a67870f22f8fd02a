/*
 * Declares two empty subclasses, of EventArgs and Exception, adding no members.
 */
using System;
using Lanlavik.Exceptions;

namespace Lanlavik.HelpExample
{
    public class MyEventArgs : EventArgs
    {
    }


    /// <summary>
    /// Only a parameterless constructor exists, so no message can be passed.
    /// </summary>
    public class MyException : Exception
    {
    }

}

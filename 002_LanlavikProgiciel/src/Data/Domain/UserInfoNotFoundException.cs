/*
 * Exception whose Message always returns a fixed text saying that the user login or password is
 * required.
 */
using System;

namespace Lanlavik.Progiciel.Data.Domain
{
    public sealed class UserInfoNotFoundException : System.Exception
    {
        public override string Message
        {
            get { return _message; }
        }
        private readonly string _message = "User login and /or password are mandatory for this operation.";
    }
}

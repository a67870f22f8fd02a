/*
 * Guard helpers that throw ArgumentNullException or ArgumentException when an argument breaks a
 * precondition. Each helper first checks its own name or message through Validate, so a null or
 * blank label throws before the real argument is looked at.
 */
using System;

namespace Limilabs.Infrastructure
{
    class Argument
    {
        public static void IsNotNull(object argument, string name)
        {
            Validate(name, "name");

            if (argument == null)
                throw new ArgumentNullException(name);
        }

        public static void IsNotNull(object argument, string name, string message)
        {
            Validate(name, "name");

            if (argument == null)
                throw new ArgumentNullException(name, message);
        }

        public static void Is(bool condition, string message)
        {
            Validate(message, "message");
            
            if (!condition)
                throw new ArgumentException(message);
        }

        public static void IsNot(bool condition, string message)
        {
            // Delegates to Is with the condition negated, so the exception is thrown when the
            // condition is true.
            Is(!condition, message);
        }

        /// <summary>
        /// Only null and the exact empty string are rejected; a whitespace-only string such as " "
        /// passes.
        /// </summary>
        public static void IsNotNullNorEmpty(string argument, string name)
        {
            Validate(name, "name");

            if (argument == null)
                throw new ArgumentNullException(name);
            if (argument == String.Empty)
                throw new ArgumentException(name + " must not be an empty string.", name);
        }

        /// <summary>
        /// Unlike IsNotNullNorEmpty this trims first, so " " is rejected as well.
        /// </summary>
        public static void IsNotBlank(string argument, string message)
        {
            Validate(message, "message");
            if (argument.Trim() == string.Empty)
                throw new ArgumentException(message);
        }

        /// <summary>
        /// Blank means empty after Trim, so a label made only of spaces counts as blank.
        /// </summary>
        static void Validate(string value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(string.Format("Argument '{0}' cannot be null.", argumentName));

            if (value.Trim() == "")
                throw new ArgumentException(string.Format("Argument '{0}' cannot be empty.", argumentName));
        }
    }
}

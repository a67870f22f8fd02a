/*
 * Helpers for throwing formatted exceptions, swallowing failures and retrying an action.
 */
using System;

namespace Limilabs.Infrastructure
{
    class ExceptionHelper
    {
        public static void Throw(string formatString, params object[] args)
        {
            String message = String.Format(formatString, args);
            throw new Exception(message);
        }

        public static void Ignore(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception){}
        }

        /// <summary>
        /// Any exception yields default(T), so a null or zero result cannot be told apart from a
        /// failure.
        /// </summary>
        public static T Ignore<T>(Func<T> action)
        {
            T result;
            try
            {
                result = action.Invoke();
            }
            catch (Exception)
            {
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// Calls the action until it succeeds or has been attempted retryCount times, with no pause
        /// between attempts. With retryCount 3 and three failures, the third failure makes attempts
        /// equal retryCount and is rethrown with its stack trace; earlier failures are discarded.
        /// </summary>
        public static void ReTry(Action action, int retryCount)
        {
            Argument.Is(retryCount>=1, "retryCount must be greater or equal to 1");

            int attempts = 0;
            while(true)
            {
                try
                {
                    attempts++;
                    action.Invoke();
                    break;
                }
                catch (Exception)
                {
                    if(retryCount == attempts)
                        throw;
                }
            }
        }
    }
}

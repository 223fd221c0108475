/*
 * Runs an action up to a set number of times, pausing between tries. It returns the first result
 * that succeeds or throws all collected failures together.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace XUpdater
{
    public class Retry
    {
        public static void Do(
            Action action,
            TimeSpan retryInterval,
            int maxAttemptCount = 3)
        {
            // Wraps the void action as one returning null, so both overloads share a single loop.
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, maxAttemptCount);
        }

        public static T Do<T>(
            Func<T> action,
            TimeSpan retryInterval,
            int maxAttemptCount = 3)
        {
            var exceptions = new List<Exception>();

            // With maxAttemptCount 3 and a 2-second interval, a failing action runs three times
            // with two sleeps, about 4 seconds of waiting. A count of zero or less skips the loop
            // and throws an AggregateException that holds no exceptions.
            for (int attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                if (attempted > 0)
                {
                    // The sleep comes only before a retry, never before the first attempt.
                    Thread.Sleep(retryInterval);
                }
                try
                {
                    Console.WriteLine("Attempted {0} times", attempted + 1);
                    return action();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    exceptions.Add(ex);
                }
            }
            throw new AggregateException(exceptions);
        }
    }
}

using System;
using System.Collections.Generic;

namespace Solbemex.Utils
{
    public static class Exceptions
    {
        /// <summary>
        /// The messages of the exception and of its inner exceptions, outermost first.
        /// </summary>
        public static string GetNestedExceptionMessage(Exception e)
        {
            var messages = new List<string>();
            for (var current = e; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }
            return string.Join(" - ", messages);
        }
    }
}

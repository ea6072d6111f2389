/*
 * Exception GetResponseAsync throws whenever a send is cancelled or timed out.
 */
using System;

namespace LanbeLia.Services
{
    [Serializable()]
    public class TimeoutException : Exception
    {
		public TimeoutException ()
		{
		}

		public TimeoutException (string message) : base (message)
		{
		}
    }
}

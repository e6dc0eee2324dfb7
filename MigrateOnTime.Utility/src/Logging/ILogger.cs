/*
 * Logs errors from an exception, optionally with a message.
 */
using System;

namespace MigrateOnTime.Utility.Logging
{
	public interface ILogger
	{
		void Error(Exception ex);

		void Error(string message, Exception ex);
	}
}

/*
 * Both Error methods discard whatever they are given.
 */
using System;

namespace MigrateOnTime.Utility.Logging
{
	public class InMemoryLogger : ILogger
	{
		public void Error(Exception ex)
		{
		}

		public void Error(string message, Exception ex)
		{
		}
	}
}

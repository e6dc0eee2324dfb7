/*
 * Holds one message for an email sender: sender, To and Cc recipient lists, subject and body text.
 */
using System.Collections.Generic;

namespace MigrateOnTime.Utility.Email
{
	public class Email
	{
		public string Subject { get; set; }

		public string From { get; set; }

		public IEnumerable<string> To { get; set; }

		public IEnumerable<string> Cc { get; set; }

		public string Message { get; set; }
	}
}

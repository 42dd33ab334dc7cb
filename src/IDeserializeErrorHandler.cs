/*
 * Reports a response text that failed to parse as JSON, optionally with a message.
 */
using System;

public interface IDeserializeErrorHandler
{
	void Handle (Exception e, string json);

	void Handle (Exception e, string json, string message);
}

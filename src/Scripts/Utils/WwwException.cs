/*
 * An exception type that adds nothing beyond a message to Exception.
 */
using System;

public class WwwException : Exception
{
	public WwwException(string message) : base(message)
	{
	}
}

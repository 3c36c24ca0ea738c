/*
 * Log levels stored as a byte and ordered from All (0) up to None (5).
 */
using System;

namespace BestHTTP.Logger
{
	public enum Loglevels : byte
	{
		All,
		Information,
		Warning,
		Error,
		Exception,
		None
	}
}

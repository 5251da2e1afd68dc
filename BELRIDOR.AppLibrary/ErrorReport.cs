/*
 * Tells apart the two kinds of report: an exception or a bug report.
 */
using System;

namespace BELRIDOR.AppLibrary
	{
	public enum ErrorReport
		{
		Exception,
		BugReport
		}
	}

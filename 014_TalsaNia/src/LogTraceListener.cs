/*
 * Forwards trace events to a Windows Forms form, handing each one to subscribers through the
 * form's BeginInvoke so that handlers run on the form's thread. Only the two TraceEvent overloads
 * do work, and they send nothing while MainForm is null. The overload with arguments builds a
 * timestamped text for the log handlers. It also sends any StatusInformation argument to the
 * status handlers.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace TalsaNia
{
public class LogTraceListener : TraceListener
{
	#region Fields
	/// <summary>
	/// Combined handler list for the log event, passed to BeginInvoke as the delegate to run.
	/// </summary>
	private LogDispatcherDelegate _logDispatcher;
	private LogStatusInformationDispatcherDelegate _statusInfoDispatcher;
	private Form mainForm;
	#endregion
	#region Properties
	public Form MainForm
	{
		get { return mainForm; }
		set { mainForm = value; }
	}
	public event LogDispatcherDelegate LogDispatcher
	{
		// Synchronized locks the instance, so concurrent subscribe and unsubscribe calls each
		// combine against the latest list.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { _logDispatcher += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { _logDispatcher -= value; }
	}
	public event LogStatusInformationDispatcherDelegate StatusInfoDispatcher
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { _statusInfoDispatcher += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { _statusInfoDispatcher -= value; }
	}
	#endregion
	/// <summary>
	/// The Write and WriteLine overloads have empty bodies, so plain Trace.Write and
	/// Trace.WriteLine calls produce nothing here.
	/// </summary>
	public override void WriteLine(object o)
	{
	}

	public override void WriteLine(object o, string category)
	{
	}

	public override void WriteLine(string message)
	{
	}

	public override void WriteLine(string message, string category)
	{
	}

	public override void Write(object o)
	{
	}

	public override void Write(object o, string category)
	{
	}

	public override void Write(string message)
	{
	}

	public override void Write(string message, string category)
	{
	}

	public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
	{
		string s = null;
		Exception ex = null;
		StringBuilder sb = new StringBuilder();
		int j = 0;
		Logging.StatusInformation statusInfo = null;

		// Format is appended as it is, not filled in with the arguments. Each argument goes on its
		// own " >>> " line instead. Example: "Load failed" with the arguments "a.txt" and an
		// exception gives "time Load failed", then " >>> a.txt", then " >>> " followed by the
		// exception text.
		sb.Append(DateTime.Now.ToString());
		sb.Append(" ");
		sb.Append(format);

		if (args != null && args.Length > 0)
		{
			foreach (object o in args)
			{
				// The type tests are exact: a string subclass cannot exist, but an object whose
				// type is Exception itself fails IsSubclassOf and falls to the ToString branch,
				// which gives the same text. A null argument takes the string branch and adds an
				// empty line.
				if (o == null || o.GetType() == typeof(string))
				{
					s = (string)o;
					sb.Append("\r\n >>> ");
					sb.Append(s);
					j++;
				}
				else if (o.GetType() == typeof(Logging.StatusInformation))
				{
					// Left out of the text. If several are passed, the last one is the one
					// dispatched.
					statusInfo = (Logging.StatusInformation)o;
				}
				else if (o.GetType().IsSubclassOf(typeof(Exception)))
				{
					ex = (Exception)o;
					sb.Append("\r\n >>> ");
					sb.Append(ex.ToString());
				}
				else
				{
					sb.Append("\r\n >>> ");
					sb.Append(o.ToString());
				}
			}
		}
		if (MainForm != null)
		{
			s = "...";
			// Only Error, Warning and Information reach the log handlers. Critical, Verbose and
			// activity events are dropped.
			switch (eventType)
			{
				case TraceEventType.Error:
				case TraceEventType.Warning:
				case TraceEventType.Information:
					s = sb.ToString();
					MainForm.BeginInvoke(_logDispatcher, new Object[] { s, eventType });
					break;
				default:
					break;
			}
			// Checked whatever the event type, so a Verbose event still updates the status. The
			// bare format string is sent as the text.
			if ( statusInfo != null )
			{
				this.MainForm.BeginInvoke(_statusInfoDispatcher, new object[] { format, eventType, statusInfo });
			}
		}
	}

	/// <summary>
	/// Same filter and timestamp prefix, but no argument lines and no status dispatch.
	/// </summary>
	public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
	{
		if (MainForm != null)
		{
			string s;
			switch (eventType)
			{
				case TraceEventType.Error:
					s = DateTime.Now.ToString() + " " + message;
					MainForm.BeginInvoke(_logDispatcher, new Object[] { s, eventType });
					break;
				case TraceEventType.Critical:
					break;
				case TraceEventType.Warning:
					s = DateTime.Now.ToString() + " " + message;
					MainForm.BeginInvoke(_logDispatcher, new Object[] { s, eventType });
					break;
				case TraceEventType.Information:
					s = DateTime.Now.ToString() + " " + message;
					MainForm.BeginInvoke(_logDispatcher, new Object[] { s, eventType });
					break;
				default:
					break;
			}
		}
	}
	public delegate void LogDispatcherDelegate(string text, TraceEventType eventType);
	public delegate void LogStatusInformationDispatcherDelegate(string text, TraceEventType eventType, Logging.StatusInformation statusInfo);
}
}

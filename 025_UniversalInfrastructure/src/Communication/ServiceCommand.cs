/*
 * Carries service control data: ProcessException pairs a caught exception with the optional action
 * that was under way, and ServiceCommand holds a string-keyed map of Actions values.
 */
using System;
using System.Collections.Generic;

namespace UniversalInfrastructure.Communication
{
	[Serializable]
	public class ProcessException
	{
		public Exception Exception { get; }
		public ServiceCommand.Actions? Action { get; }

		public ProcessException(Exception exception)
		{
			Exception = exception;
		}

		/// <summary>
		/// Action stays null when the one-argument constructor is used.
		/// </summary>
		public ProcessException(Exception exception, ServiceCommand.Actions? action)
			: this(exception)
		{
			Action = action;
		}
	}

	[Serializable]
	public class ServiceCommand : AbstractLayer.AbstractCommand
	{
		public Dictionary<string, Actions> ProcessCommands { get; } = new Dictionary<string, Actions>();

		public enum Actions { Start, Stop, Restart, Undefined, Execute, ProcessException }
	}
}

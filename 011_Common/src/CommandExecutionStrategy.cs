/*
 * Two IExecutionStrategy implementations that run what a CommandBehaviorBinding holds: one calls
 * its Command with the binding's own parameter after a CanExecute check, and the other passes the
 * incoming parameter to its Action.
 */
using System;

namespace Common
{
	public class CommandExecutionStrategy : IExecutionStrategy
	{
		public CommandBehaviorBinding Behavior { get; set; }

		public void Execute(object parameter)
		{
			if( Behavior == null ) throw new InvalidOperationException("Behavior property cannot be null when executing a strategy");
			// Execute's own parameter is ignored here. Behavior.CommandParameter is used for both
			// the check and the call.
			if (Behavior.Command.CanExecute(Behavior.CommandParameter))
			{
				Behavior.Command.Execute(Behavior.CommandParameter); 
			}; 

		}
	}

	public class ActionExecutionStrategy : IExecutionStrategy
	{
		public CommandBehaviorBinding Behavior { get; set; }

		public void Execute(object parameter)
		{
			Behavior.Action(parameter);
		}
	}
}

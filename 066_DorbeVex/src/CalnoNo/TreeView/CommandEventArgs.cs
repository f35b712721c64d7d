/*
 * Carries a command name and a tag list. The list is a shallow clone, so later changes to the
 * caller's list don't reach it, and null becomes empty.
 */
using System.Collections;


namespace CalnoNo.TreeView
{
	public class CommandEventArgs
	{
		string _commandName;
		ArrayList _tags;
		public CommandEventArgs(string commandName, ArrayList tags)
		{
			_commandName = commandName;
			if (tags != null)
			{
				_tags = (ArrayList)tags.Clone();
			}	
			else
			{
				_tags = new ArrayList();
			}
		}
		public string CommandName
		{
			get 
			{
				return _commandName;
			}
		}
		public ArrayList Tags
		{
			get 
			{
				return _tags;
			}
		}
	}

}

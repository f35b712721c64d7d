using System.IO;

namespace CalnoNo.Domain
{
    /// <summary>
    /// Container with children (Files and Directories)
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("dir:{Name} [{ChildCount}]")]
    public class Directory : ContainerNode
    {
	    /// <summary>
	    /// Create Directory
	    /// </summary>
	    /// <param name="name">name of directory</param>
	    public Directory(string name) {
		
		    if (string.IsNullOrEmpty(name))
			    throw InvalidObjectNameException.EmptyName("Directory");
		
		    this.name = name;
	    }
		
	    /// <summary>
	    /// Check if directory exists
	    /// </summary>
	    /// <returns>if directory exists and false if not</returns>
	    public override bool Exists() {
		    return System.IO.Directory.Exists(Path);
	    }

        /// <summary>
        /// Перемещ по дереву
        /// </summary>
        /// <param name="visitor">Отслеживаемый узел</param>
	    public override void Visit(INodeVisitor visitor)
	    {
		    // Children are visited before the directory itself, so a visitor sees a folder after
		    // all of its contents.
		    if (ChildCount > 0) 
		    {
			    foreach (Node child in Children)
			    {
				    child.Visit(visitor);
			    }
		    }
            visitor.VisitDirectory(this);
	    }

        /// <summary>
        /// Create copy of directory (without children)
        /// </summary>
	    protected override Node Clone() {
		    // Clone copies the name only; Copy adds the children afterwards.
		    return new Directory(Name);
	    }
		
		/// <summary>
		/// A directory always reports size 0; its contents are not summed.
		/// </summary>
		public override long Size { get { return 0; } }
    }
}

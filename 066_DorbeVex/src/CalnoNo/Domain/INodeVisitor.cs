namespace CalnoNo.Domain {
    // defines a set of methods that operate on specific Node types
    public interface INodeVisitor {
        /// <summary>
        /// Callers dispatch by node kind; both methods take the base Node type.
        /// </summary>
        void VisitDirectory(Node directory);
        void VisitFile(Node file);
    }
}

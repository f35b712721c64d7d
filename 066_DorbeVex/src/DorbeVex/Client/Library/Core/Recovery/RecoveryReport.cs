using System.Collections.Specialized;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Report on the restore actions.
    /// </summary>
    public class RecoveryReport
    {
        #region Fields

        private readonly ErrorFileCollection _errorFiles;

        private readonly bool _pathInclude;

        private readonly string _recoveryDirectory;

        /// <summary>
        /// Holds every name passed to AddRecoveredFile in call order, with no duplicate check.
        /// </summary>
        private readonly StringCollection _recoveryFiles;
        #endregion

        #region  Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecoveryReport" /> class.
        /// </summary>
        /// <param name="recoveryDirectory">The recovery directory.</param>
        /// <param name="pathInclude">if set to <c>true</c> [path include].</param>
        /// <param name="totalFilesToRecover">The total files to recover.</param>
        public RecoveryReport(string recoveryDirectory, bool pathInclude, int totalFilesToRecover)
        {
            _recoveryDirectory = recoveryDirectory;
            _pathInclude = pathInclude;
            _recoveryFiles = new StringCollection();
            _errorFiles = new ErrorFileCollection();
            // The error count starts at the full total and each recovered file lowers it by one,
            // so files never reported either way still count as unrecovered. For example, 10 files
            // to recover with 7 recovered gives ErrorsCount 3.
            _errorsCount = totalFilesToRecover;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the count of successfully recovered files.
        /// </summary>
        /// <value>The successfull.</value>
        public int SuccessfullyCount
        {
            // Derived from the list of recovered names, so it equals the number of
            // AddRecoveredFile calls, duplicates included.
            get { return _recoveryFiles.Count; }
        }

        /// <summary>
        /// Gets the count of unrecovered files.
        /// </summary>
        /// <value>The errors.</value>
        public int ErrorsCount
        {
            // Can go negative if more files are reported recovered than the total given to the
            // constructor.
            get { return _errorsCount; }
        }

        private int _errorsCount;

        /// <summary>
        /// Gets the recovery directory.
        /// </summary>
        /// <value>The recovery directory.</value>
        public string RecoveryDirectory
        {
            get { return _recoveryDirectory; }
        }

        /// <summary>
        /// Gets a value indicating whether [path include].
        /// </summary>
        /// <value><c>true</c> if [path include]; otherwise, <c>false</c>.</value>
        public bool PathInclude
        {
            get { return _pathInclude; }
        }

        /// <summary>
        /// Gets the recovery files.
        /// </summary>
        /// <value>The recovery files.</value>
        public StringCollection RecoveryFiles
        {
            get { return _recoveryFiles; }
        }

        /// <summary>
        /// Gets the errors files.
        /// </summary>
        /// <value>The errors files.</value>
        public ErrorFileCollection ErrorFiles
        {
            get { return _errorFiles; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the recovered file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void AddRecoveredFile(string fileName)
        {
            _recoveryFiles.Add(fileName);
            // Keep this decrement paired with the add; without it ErrorsCount would stay at the
            // starting total however many files were recovered.
            _errorsCount--;
        }

        /// <summary>
        /// Adds the not recovered file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="errorMessage">The error message.</param>
        public void AddNotRecoveredFile(string fileName, string errorMessage)
        {
            // This only records the file and message for the details view and leaves the error
            // count unchanged, since failures are already included in the starting total.
            _errorFiles.Add(new ErrorFile(fileName, errorMessage));
        }

        #endregion
    }
}

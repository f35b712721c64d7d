/// <summary>
/// Logs a path, then reports whether it exists as a directory or file, inverted for any
/// non-equality operator.
/// </summary>
internal
sealed class PathExistenceChecker : LoggingBase {
    
    internal override bool PathExists(string path) {
        string format = ResourceStrings.GetString(562349767);
        bool exists;
        object[] args = new object[1] { path };
        LogFormat(format, args);
        // TargetKind 'D' checks directories; any other value checks files.
        exists = this.TargetKind == 'D' ? System.IO.Directory.Exists(path) : System.IO.File.Exists(path);
        if (this.Operator != Ionic.ComparisonOperator.EqualTo) {
            exists = !exists;
        }
        return exists;
    }
}

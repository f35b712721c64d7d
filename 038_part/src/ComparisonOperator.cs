namespace Ionic
{
    /// <summary>
    /// How a path criterion compares (DotNetZip keeps its own copy internal).
    /// </summary>
    internal enum ComparisonOperator
    {
        EqualTo,
        NotEqualTo,
    }
}

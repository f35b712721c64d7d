namespace Jalderia.Common {
    /// <summary>
    /// Maps a field to its column name, paired with JalderiaGetFieldColumnDbType.
    /// </summary>
    public delegate string JalderiaGetFieldColumnName<TField>(TField field);
}

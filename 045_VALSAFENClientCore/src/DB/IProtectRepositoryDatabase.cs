namespace VALSAFEN.Client.Core.DB
{
    /// <summary>
    /// The protect database (protect_{login}.db), resolved as its own interface so the protect
    /// repository takes no other database.
    /// </summary>
    public interface IProtectRepositoryDatabase : IDatabase
    {
    }
}

namespace VALSAFEN.Client.Core.Engines.Reporting.Mail
{
    /// <summary>
    /// Инкапсулирует построение письма отчета.
    /// </summary>
    public interface IEmail
    {
        string Subject { get; set; }
        /// <summary>
        /// Body is built on each call.
        /// </summary>
        string Body();
    }
}

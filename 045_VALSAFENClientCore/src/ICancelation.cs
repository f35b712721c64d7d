namespace VALSAFEN.Client.Core
{
    public interface ICancelation
    {
        bool IsCanceled();
    }

    public class EmptyCancelation : ICancelation
    {
        /// <summary>
        /// Always reports not canceled, so work checking it runs to completion.
        /// </summary>
        public bool IsCanceled()
        {
            return false;
        }
    }
}

namespace VALSAFEN.SharedEverywhere.Filtering
{
    public enum FilterMethods
    {
        Match,
        NotMatch,
        Skip
    }
}

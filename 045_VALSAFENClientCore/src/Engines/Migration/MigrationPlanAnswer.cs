/*
 * Three answers about plan membership, with CouldNotAsk kept distinct from NotInPlan.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum MigrationPlanAnswer
    {
        InPlan,
        NotInPlan,
        CouldNotAsk
    }
}

/*
 * Contract for objects carrying two settable integer IDs, TargetEntityID and EntityID.
 */
namespace VALSAFEN.Pelnotia.Managers 
{
    public interface ITargetEntity
    {
        int TargetEntityID { get; set; }
        int EntityID { get; set; }
    }
}

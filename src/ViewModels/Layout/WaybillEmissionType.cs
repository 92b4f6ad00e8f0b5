/*
 * Waybill emission modes; Manual is 0, so it is also the default value of this enum.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    public enum WaybillEmissionType
    {
        Manual = 0,

        ApaId_EGAR1 = 1,

        PickingPoint_EGAR2 = 2
    }
}

namespace ZenveZa.ViewModels
{
    /// <summary>
    /// The delivery date step of a pending pickup order (screen DCarrierInfoView). The order's
    /// status is not 0 here, so CarrierInfoViewModel already does the work: it keeps the stored
    /// carrier and pickup date, puts the picked date into DelivaryDate, checks it with
    /// ValidatePendingDelivery and opens the review.
    /// </summary>
    public class DCarrierViewModel : CarrierInfoViewModel
    {
    }
}

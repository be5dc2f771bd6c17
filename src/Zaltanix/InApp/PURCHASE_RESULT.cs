namespace zaltanix.inapp
{
    /// <summary>How a purchase ended: cancelled (unpaid), failed, still running, or paid and delivered.</summary>
    public enum PURCHASE_RESULT
    {
        CANCEL,
        ERROR,
        IN_PROCESS,
        SUCCESS,
    }
}

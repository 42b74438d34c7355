namespace SoftwareUpdate
{
    // Why a product cannot be downloaded; any value but Success blocks it.
    public enum SupportErrorFlags : uint
    {
        Success = 0,
    }
}

// Stand-in for FFImageLoading (not served here): which cache an invalidation applies to.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All
    }
}

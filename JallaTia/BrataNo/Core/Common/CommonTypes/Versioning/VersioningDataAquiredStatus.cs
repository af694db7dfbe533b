/*
 * Outcome of acquiring versioning data; Success, being zero, is the default value.
 */
namespace BrataNo.Core.Common.CommonTypes.Versioning
{
    public enum VersioningDataAquiredStatus
    {
        Success,
        IgnoreFailure,
        Failure
    }
}

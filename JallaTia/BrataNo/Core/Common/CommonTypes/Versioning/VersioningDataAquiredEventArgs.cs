/*
 * Event data pairing a versioning response with a status that classifies the outcome.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Common.CommonTypes.Versioning
{
    public class VersioningDataAquiredEventArgs : EventArgs
    {
        public JsonUpgradeResponse VersioningData { get; set; }
        /// <summary>
        /// Defaults to Success, the enum's zero value, when never assigned.
        /// </summary>
        public VersioningDataAquiredStatus Status { get; set; }
    }
}

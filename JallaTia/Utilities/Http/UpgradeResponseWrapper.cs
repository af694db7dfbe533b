/*
 * Pairs a JsonUpgradeResponse with a settable flag named InstitutionIdExists.
 */
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace Utilities.Http
{
    public class UpgradeResponseWrapper
    {
        public JsonUpgradeResponse Response { get; set; }
        public bool InstitutionIdExists { set; get; }
    }
}

/*
 * Lists the request kinds, numbered explicitly from 0 so that stored or sent values stay stable.
 */
namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    public enum JsonRequestType
    {
        Validate = 0,

        MultiLaunch = 1,

        Launch = 2,

        RetrieveMessages = 3
    }
}

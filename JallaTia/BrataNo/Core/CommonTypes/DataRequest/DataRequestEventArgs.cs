/*
 * Generic event data wrapping a request of type T, fixed at construction, plus a settable flag to
 * invalidate an upgrade response.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.CommonTypes.DataRequest
{
    public class DataRequestEventArgs<T> : EventArgs
    {
        private readonly T m_jsonRequest;

        public DataRequestEventArgs(T jsonRequest)
        {
            m_jsonRequest = jsonRequest;
        }

        public T RequestData
        {
            get { return m_jsonRequest; }
        }

        /// <summary>
        /// Defaults to false until a handler or the raiser sets it.
        /// </summary>
        public bool InvalidateUpgradeResponse
        {
            get; set;
        }
    }
}

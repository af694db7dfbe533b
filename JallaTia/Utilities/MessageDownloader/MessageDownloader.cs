/*
 * Fetches a client message from the hub over HTTP on a background task and reports the outcome
 * through events. DownloadMessage returns at once. Later, on a thread-pool thread, exactly one of
 * MessageDownloadSuccess, carrying the message without its protocol prefix, or
 * MessageDownloadError is raised. The exception is a success handler that throws.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using Utilities.Http;

namespace Utilities.MessageDownloader
{
    public class MessageDownloader
    {
        public event EventHandler<string> MessageDownloadSuccess;
        public event EventHandler MessageDownloadError;

        /// <summary>
        /// One client is created per downloader and reused for every request.
        /// </summary>
        private HubHttpClient m_hubClient;

        public ILogger Logger { get; set; }

        public MessageDownloader(ConfigurationBuilder configuration, ILogger logger)
        {
            Logger = logger;
            m_hubClient = new HubHttpClient(configuration, logger);
        }

        /// <summary>
        /// Fire-and-forget: callers must not expect the events on their own thread, and exceptions
        /// never reach them.
        /// </summary>
        public void DownloadMessage(JsonRetrieveMessageRequest request)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                Logger.LogInformation(this, "Executing retrieve message launch request...");
                bool downloaded = false;
                try
                {
                    var response = await m_hubClient.GetClientMessage(request.RequestBody.Parameters);
                    // Both null and empty count as failure and raise the error event.
                    if (string.IsNullOrEmpty(response))
                    {
                        Logger.LogError(this, "Failed to retrieve protocol launch message.");
                        AlertSimpleEvent(MessageDownloadError);
                        return;
                    }
                    else
                    {
                        var launchMessage = response;
                        // If message starts with protocol prefix, strip it off
                        const string PROTOCOL = "elmerixhub://";
                        if (launchMessage.StartsWith(PROTOCOL)) {
                            launchMessage = launchMessage.Substring(PROTOCOL.Length);
                        }
                        
                        Logger.LogInformation(this, "Executed retieve message launch request.");
                        downloaded = true;
                        // downloaded is set before raising success so the catch below can tell a
                        // handler failure from a download failure.
                        AlertMessageDownloadSuccess(launchMessage);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(this, "Exception caught while executing retrieve launch request.", e);
                    // A success subscriber that throws has already had the outcome.
                    if (!downloaded)
                    {
                        AlertSimpleEvent(MessageDownloadError);
                    }
                }
            });
        }

        protected void AlertMessageDownloadSuccess(String message)
        {
            // Copying to a local means a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            var handler = MessageDownloadSuccess;
            if (handler != null)
            {
                handler(this, message);
            }
        }

        /// <summary>
        /// The caller passes the event's current delegate, so the snapshot is taken at the call
        /// site.
        /// </summary>
        protected void AlertSimpleEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

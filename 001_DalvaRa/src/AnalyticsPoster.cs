using System;
using System.Configuration;
using System.Net;
using log4net;

namespace DalvaRa
{
    /// <summary>
    /// Posts usage events as measurement-protocol hits to the address in the AnalyticsURL setting.
    /// </summary>
    public class AnalyticsPoster
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(AnalyticsPoster));

        private string tid;
        private string userAgent;

        public AnalyticsPoster(string tid, string userAgent)
        {
            this.tid = tid;
            this.userAgent = userAgent;
        }

        /// <summary>
        /// Sends the hit's own fields (e.g. "t=event&amp;ea=LoggedIn&amp;ec=UserLoggedIn") with the
        /// tracking id and a client id. A failed post is logged and never thrown.
        /// </summary>
        public void PostData(string data)
        {
            try
            {
                string hit = "v=1&tid=" + Uri.EscapeDataString(tid) + "&cid=" + Guid.NewGuid() + "&" + data;
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(ConfigurationManager.AppSettings["AnalyticsURL"], hit);
                }
            }
            catch (Exception ex)
            {
                log.Error("AnalyticsPoster.PostData Exception: " + ex.Message);
            }
        }
    }
}

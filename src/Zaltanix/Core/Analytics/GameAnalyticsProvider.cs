using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameAnalyticsSDK;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Sends the events to GameAnalytics, in the forms its SDK takes. The ids and names in an event
    /// must be fields GameAnalytics takes (see IsValidResourceId and AllValid), or the event is not sent. A design
    /// event's name is its id, sub-id and categories joined by ':' (at most five parts); a video ad
    /// event goes as the design event "VideoAd:action[:network][:placement]".
    /// </summary>
    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        private const int MaxDesignParts = 5;
        private static readonly Regex EventPart = new Regex(@"^[A-Za-z0-9\s\-_\.\(\)\!\?]{1,64}$");
        private static readonly Regex ResourceId = new Regex(@"^[A-Za-z0-9]{1,64}$");

        public GameAnalyticsProvider()
        {
            GameAnalytics.Initialize();
        }

        /// <summary>Whether GameAnalytics takes the id as a resource currency: 1 to 64 letters or digits, as GenerateValidResourceId makes.</summary>
        public static bool IsValidResourceId(string resourceId)
        {
            return resourceId != null && ResourceId.IsMatch(resourceId);
        }

        /// <summary>An id made of the name's letters and digits only (at most 64), which every GameAnalytics field takes.</summary>
        public static string GenerateValidResourceId(string name)
        {
            string id = new string((name ?? string.Empty).Where(char.IsAsciiLetterOrDigit).ToArray());
            return id.Length > 64 ? id.Substring(0, 64) : id;
        }

        public bool SendEvent(AnalyticsEvent analyticsEvent)
        {
            switch (analyticsEvent)
            {
                case BusinessEvent business: return Send(business);
                case DesignEvent design: return Send(design);
                case ErrorEvent error: return Send(error);
                case ResourceEvent resource: return Send(resource);
                case VideoAdEvent videoAd: return Send(videoAd);
                default: return false;
            }
        }

        private static bool Send(BusinessEvent e)
        {
            if (!AllValid(e.ItemType, e.ItemId, e.CartType) || string.IsNullOrEmpty(e.Currency) || e.Amount < 0)
            {
                return false;
            }
            int cents = (int)Math.Round(e.Amount * 100);
            if (string.IsNullOrEmpty(e.Receipt))
            {
                GameAnalytics.NewBusinessEvent(e.Currency, cents, e.ItemType, e.ItemId, e.CartType);
            }
            else
            {
                GameAnalytics.NewBusinessEventGooglePlay(e.Currency, cents, e.ItemType, e.ItemId, e.CartType, e.Receipt, null);
            }
            return true;
        }

        private static bool Send(DesignEvent e)
        {
            List<string> parts = new List<string> { e.EventId };
            if (e.SubId != null)
            {
                parts.Add(e.SubId);
            }
            parts.AddRange(e.Categories);
            return SendDesign(parts, e.Value);
        }

        private static bool Send(ErrorEvent e)
        {
            if (string.IsNullOrEmpty(e.Message))
            {
                return false;
            }
            GameAnalytics.NewErrorEvent(Severity(e.Severity), string.IsNullOrEmpty(e.EventId) ? e.Message : e.EventId + ": " + e.Message);
            return true;
        }

        private static bool Send(ResourceEvent e)
        {
            if (!IsValidResourceId(e.ResourceId) || !AllValid(e.ItemType, e.ItemId) || e.Amount <= 0)
            {
                return false;
            }
            GAResourceFlowType flow = e.Type == ResourceEvent.EType.Addition ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
            GameAnalytics.NewResourceEvent(flow, e.ResourceId, e.Amount, e.ItemType, e.ItemId);
            return true;
        }

        private static bool Send(VideoAdEvent e)
        {
            List<string> parts = new List<string> { "VideoAd", e.Action.ToString() };
            parts.AddRange(new[] { e.Network, e.Placement }.Where(part => part != null));
            return SendDesign(parts, 0f);
        }

        private static bool SendDesign(List<string> parts, float value)
        {
            if (parts.Count > MaxDesignParts || !AllValid(parts.ToArray()))
            {
                return false;
            }
            string name = string.Join(":", parts);
            if (value == 0f)
            {
                GameAnalytics.NewDesignEvent(name);
            }
            else
            {
                GameAnalytics.NewDesignEvent(name, value);
            }
            return true;
        }

        /// <summary>Whether GameAnalytics takes each as a field: 1 to 64 letters, digits, spaces or - _ . ( ) ! ?</summary>
        private static bool AllValid(params string[] fields) => fields.All(field => field != null && EventPart.IsMatch(field));

        private static GAErrorSeverity Severity(ErrorEvent.ESeverity severity)
        {
            switch (severity)
            {
                case ErrorEvent.ESeverity.Debug: return GAErrorSeverity.Debug;
                case ErrorEvent.ESeverity.Info: return GAErrorSeverity.Info;
                case ErrorEvent.ESeverity.Warning: return GAErrorSeverity.Warning;
                case ErrorEvent.ESeverity.Error: return GAErrorSeverity.Error;
                default: return GAErrorSeverity.Critical;
            }
        }
    }
}

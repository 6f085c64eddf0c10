/*
 * Parses a webprint link into static fields that the rest of the app reads after Read returns.
 * Each call overwrites all of them, so values from an earlier link never linger, and parameters
 * missing from the link become empty strings.
 */
namespace WebPrint
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// webprint 链接：webprint://ACTION/?report=ID&amp;type=TYPE&amp;query=Q&amp;baseurl=URL&amp;cookie=C&amp;platform=P&amp;queue=QID
    /// </summary>
    public static class Protocol
    {
        public static string Action = "";
        public static string Report = "";
        public static string Type = "";
        public static string Query = "";
        public static string BaseUrl = "";
        public static string Cookie = "";
        public static string Platform = "";
        public static string Queue = "";
        public static bool QueueMode;

        public static void Read(string link)
        {
            int scheme = link.IndexOf("://");
            // Without "://" rest is empty, so Action and every parameter end up empty.
            string rest = scheme < 0 ? "" : link.Substring(scheme + 3);
            int end = rest.IndexOfAny(new char[] { '/', '?' });
            Action = (end < 0 ? rest : rest.Substring(0, end)).ToLower();

            Dictionary<string, string> values = new Dictionary<string, string>();
            int start = rest.IndexOf('?');
            if (start >= 0)
            {
                foreach (string pair in rest.Substring(start + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    // Pairs without '=' or with an empty key (eq 0) are dropped. Keys are
                    // lowercased, values are URL-decoded, and a repeated key keeps its last value.
                    if (eq > 0)
                    {
                        values[pair.Substring(0, eq).ToLower()] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                    }
                }
            }

            Report = Value(values, "report");
            Type = Value(values, "type");
            Query = Value(values, "query");
            BaseUrl = Value(values, "baseurl");
            Cookie = Value(values, "cookie");
            Platform = Value(values, "platform");
            Queue = Value(values, "queue");
            // A queue parameter that is present but empty leaves QueueMode false.
            QueueMode = Queue.Length > 0;
        }

        private static string Value(Dictionary<string, string> values, string name)
        {
            return values.ContainsKey(name) ? values[name] : "";
        }
    }
}

/*
 * Holds an error reply from the score service, read from the JSON fields error, info and
 * maintenance, plus an exception property.
 */
using System;
using Newtonsoft.Json;

namespace Mogade
{
    public class ErrorMessage
    {
        [JsonProperty("error")]
        public string Message { get; internal set; }

        [JsonProperty("info")]
        public string Info { get; internal set; }

        [JsonProperty("maintenance")]
        public string Maintenance { get; internal set; }

        public Exception InnerException { get; internal set; }
    }
}

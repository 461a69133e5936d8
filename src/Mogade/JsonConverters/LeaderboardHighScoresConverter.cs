/*
 * Reads a JSON array of entries that each have an Id and Points into an existing string-to-int
 * dictionary, one pair per entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Mogade.JsonConverters
{
    public class LeaderboardHighScoresConverter : JsonConverter
    {
        public class LeaderboardHighScoreEntry
        {
            public string Id { get; set; }
            public int Points { get; set; }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IDictionary<string, int>).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // When the JSON holds null, null is returned and the existing dictionary is left as it
            // was.
            var data = serializer.Deserialize<LeaderboardHighScoreEntry[]>(reader);
            // This relies on the serializer passing in an existing dictionary instance.
            var dic = (IDictionary<string, int>)existingValue;
            if (data == null) return null;
            
            foreach (var d in data)
            {
                // Dictionary.Add throws on a duplicate Id, including one already present in the
                // existing dictionary.
                dic.Add(d.Id, d.Points);
            }
            return dic;
        }
    }
}

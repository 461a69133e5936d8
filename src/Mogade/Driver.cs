/*
 * Client for the score service. Each call is an HTTP request made in the background; its JSON
 * reply is read into the model classes and handed to the callback as a Response. The service's
 * address is read from the environment variable MOGADE_URL, and is this machine when it is unset.
 */
namespace Mogade
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    /// <summary>
    /// Each public call builds its own parameter set, and Send adds the key and runs the request on
    /// a thread-pool task. The callback then gets a Response from that task rather than on the
    /// caller's thread.
    /// </summary>
    public class Driver
    {
        public const string URL_VARIABLE = "MOGADE_URL";
        public const string DEFAULT_URL = "http://localhost:5080";

        /// <summary>
        /// Every Driver shares this one client; a request that runs longer than ten seconds throws,
        /// and Send reports it as an error.
        /// </summary>
        private static readonly HttpClient ms_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string m_key;
        private readonly string m_url;

        public Driver(string key, string secret)
        {
            m_key = key;
            // The address is read once, at construction, and trailing slashes are trimmed so that
            // paths starting with a slash join without a doubled one.
            m_url = (Environment.GetEnvironmentVariable(URL_VARIABLE) ?? DEFAULT_URL).TrimEnd('/');
        }

        public void GetRanks(string leaderboardId, string userName, string uniqueIdentifier, Action<Response<Ranks>> callback)
        {
            Send(HttpMethod.Get, "/ranks", new Dictionary<string, string> { { "lid", leaderboardId }, { "username", userName }, { "userkey", uniqueIdentifier } }, callback);
        }

        public void GetLeaderboard(string leaderboardId, LeaderboardScope scope, int page, int records, Action<Response<LeaderboardScores>> callback)
        {
            // The scope is sent as its numeric value.
            Send(HttpMethod.Get, "/scores", new Dictionary<string, string> { { "lid", leaderboardId }, { "scope", ((int)scope).ToString() }, { "page", page.ToString() }, { "records", records.ToString() } }, callback);
        }

        public void SaveScore(string leaderboardId, Score score, string uniqueIdentifier, Action<Response<SavedScore>> callback)
        {
            // A null Data is sent as an empty string.
            Send(HttpMethod.Post, "/scores", new Dictionary<string, string> { { "lid", leaderboardId }, { "username", score.UserName }, { "userkey", uniqueIdentifier }, { "points", score.Points.ToString() }, { "data", score.Data ?? "" } }, callback);
        }

        private void Send<T>(HttpMethod method, string path, Dictionary<string, string> parameters, Action<Response<T>> callback)
        {
            // The key is added to every call's parameters, replacing any key entry already
            // present.
            parameters["key"] = m_key;
            Task.Run(async () =>
            {
                Response<T> response = new Response<T>();
                try
                {
                    // The same encoded form serves as the query string for GET and as the body for
                    // POST.
                    FormUrlEncodedContent form = new FormUrlEncodedContent(parameters);
                    HttpResponseMessage reply = method == HttpMethod.Get
                        ? await ms_client.GetAsync(m_url + path + "?" + await form.ReadAsStringAsync())
                        : await ms_client.PostAsync(m_url + path, form);
                    string body = await reply.Content.ReadAsStringAsync();
                    if (reply.IsSuccessStatusCode)
                    {
                        // Success is set only after the body has been read into T; if that throws,
                        // the catch below reports it and Success stays false.
                        response.Data = JsonConvert.DeserializeObject<T>(body);
                        response.Success = true;
                    }
                    else
                    {
                        // An error body that reads as null falls back to the HTTP reason phrase.
                        response.Error = JsonConvert.DeserializeObject<ErrorMessage>(body) ?? new ErrorMessage { Message = reply.ReasonPhrase };
                    }
                }
                catch (Exception e)
                {
                    // A network failure, a timeout or an unreadable body each ends up here as an
                    // error carrying the exception.
                    response.Error = new ErrorMessage { Message = e.Message, InnerException = e };
                }
                // Every path reaches this line, so the callback runs once per call.
                callback(response);
            });
        }
    }
}

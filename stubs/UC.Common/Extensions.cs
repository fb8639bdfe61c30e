// Stand-in for the host framework's extension methods that the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UC.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string StripPrefix(this string value, string prefix, StringComparison comparison)
        {
            return value != null && value.StartsWith(prefix, comparison) ? value.Substring(prefix.Length) : value;
        }

        public static bool ToSafe(this string value, bool defaultValue)
        {
            return bool.TryParse(value, out var result) ? result : defaultValue;
        }

        public static string ReplaceAll(this string value, Dictionary<string, string> replacements)
        {
            foreach (var replacement in replacements)
            {
                value = value.Replace(replacement.Key, replacement.Value);
            }
            return value;
        }

        /// <summary>
        /// Joins key=value pairs with '&amp;' as they are: callers escape their values themselves.
        /// </summary>
        public static string ToQueryString(this Dictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class HttpClientExtensions
    {
        public static async Task<T> PostJsonForResultAs<T>(this HttpClient client, string url, object body)
        {
            using var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }

    public static class TaskExtensions
    {
        /// <summary>
        /// The task's result, or a TimeoutException when it has none after the given time.
        /// </summary>
        public static Task<T> GetResultWithin<T>(this Task<T> task, int milliseconds)
        {
            return task.WaitAsync(TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// A task that ends (as canceled) when the token is canceled.
        /// </summary>
        public static Task WhenCanceled(this CancellationToken token)
        {
            return Task.Delay(Timeout.Infinite, token);
        }
    }
}

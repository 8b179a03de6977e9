using System;
using System.Net.Http;

namespace Solrevia.ApplicationBlocks.HttpUtils {
	/// <summary>
	/// Downloads pages over HTTP
	/// </summary>
	public static class HttpHelper
	{
		/// <summary>
		/// Gets a page with an HTTP GET
		/// </summary>
		/// <param name="url">Url of the page</param>
		/// <param name="timeout">How long to wait for the page, in milliseconds</param>
		/// <returns>The page body, decoded by the charset the response declares, else UTF-8</returns>
		/// <remarks>A failed request, a non-success status or a timeout throws.</remarks>
		public static string Get(string url, int timeout)
		{
			using (HttpClient client = new HttpClient())
			{
				client.Timeout = TimeSpan.FromMilliseconds(timeout);
				using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
				{
					response.EnsureSuccessStatusCode();
					return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				}
			}
		}
	}
}

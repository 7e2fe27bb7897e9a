// Part of the stand-in for the Unity engine (assembly UnityEngine): WWW, real HTTP through HttpClient.
// A coroutine that yields it resumes once the request has finished.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task m_Task;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (request.Content == null || !request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value))
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			m_Task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					m_Bytes = body;
				}
			}
			catch (Exception e)
			{
				m_Error = e.GetBaseException().Message;
				m_Bytes = new byte[0];
			}
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return m_Task.IsCompleted; }
		}

		/// <summary>
		/// Only 0 before completion and 1 after, unlike Unity, which reports the fraction
		/// downloaded so far.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		/// <summary>
		/// The body is always decoded as UTF-8 here; Unity takes the charset from the response
		/// headers when one is given.
		/// </summary>
		public string text
		{
			get { return isDone ? Encoding.UTF8.GetString(m_Bytes) : ""; }
		}

		/// <summary>
		/// Does nothing, so the request keeps running; Unity's Dispose aborts an unfinished
		/// request.
		/// </summary>
		public void Dispose()
		{
		}
	}
}

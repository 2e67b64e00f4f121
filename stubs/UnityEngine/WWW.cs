// Stand-in for UnityEngine.WWW and WWWForm: a real HTTP POST of url-encoded form fields, run in
// the background while a coroutine waits on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public WWWForm()
		{
		}

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
		}
	}

	public class WWW : CustomYieldInstruction
	{
		private volatile bool m_done;
		private string m_text = "";
		private string m_error;

		public WWW(string url, WWWForm form)
		{
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>(form.m_fields);
			Task.Run(() => Send(url, fields));
		}

		// A new client per request, so the proxy the host set at this time applies.
		private async Task Send(string url, List<KeyValuePair<string, string>> fields)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				using (HttpResponseMessage reply = await client.PostAsync(url, new FormUrlEncodedContent(fields)).ConfigureAwait(false))
				{
					m_text = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!reply.IsSuccessStatusCode)
						m_error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			m_done = true;
		}

		public bool isDone
		{
			get { return m_done; }
		}

		public string text
		{
			get { return m_done ? m_text : ""; }
		}

		public string error
		{
			get { return m_done ? m_error : null; }
		}

		public override bool keepWaiting
		{
			get { return !m_done; }
		}
	}
}

// Stand-in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest: real HTTP requests (System.Net.Http) that a
// coroutine can wait for. Only loopback addresses (127.0.0.1, localhost) are reached from here; any other host fails
// as a network error, so no run talks to the outside.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Starts each request as a task, either at construction or in SendWebRequest, and lets
	/// coroutines poll that task until it completes. HttpResult turns any thrown exception into a
	/// network error with an empty body. A non-success status becomes error text such as "404 Not
	/// Found", and the response body is still kept.
	/// </summary>
	internal class HttpResult
	{
		public byte[] Bytes = new byte[0];
		public string Error;
		public bool NetworkError;

		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public static async Task<HttpResult> Send(string _url, WWWForm _form)
		{
			HttpResult result = new HttpResult();
			try
			{
				Uri uri = new Uri(_url);
				if (!uri.IsLoopback)
				{
					throw new HttpRequestException("Cannot resolve destination host (only loopback is reached here)");
				}
				HttpResponseMessage response = _form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, _form.ToContent());
				result.Bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
				{
					result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				result.NetworkError = true;
				result.Error = e.Message;
			}
			return result;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequest webRequest;

		internal override bool PollDone()
		{
			return webRequest.isDone;
		}
	}

	public class UnityWebRequest
	{
		private readonly string url;
		private readonly WWWForm form;
		private Task<HttpResult> task;

		private UnityWebRequest(string _url, WWWForm _form)
		{
			url = _url;
			form = _form;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, formData);
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			task = HttpResult.Send(url, form);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		public bool isDone
		{
			get { return task != null && task.IsCompleted; }
		}

		public bool isNetworkError
		{
			get { return isDone && task.Result.NetworkError; }
		}

		public bool isHttpError
		{
			get { return isDone && !task.Result.NetworkError && task.Result.Error != null; }
		}
	}
}

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private readonly Task<Networking.HttpResult> task;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			task = Networking.HttpResult.Send(url, form);
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public byte[] bytes
		{
			get { return isDone ? task.Result.Bytes : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		public string error
		{
			get { return isDone ? task.Result.Error : null; }
		}
	}
}

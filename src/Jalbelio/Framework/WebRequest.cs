using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SimpleJSON;

/// <summary>
/// One POST of form parameters to the game's server. The install's session goes in the
/// client_session header unless the given headers name one. The callbacks run on the main thread
/// through the frame loop, or on the request's own thread when onMainThread is false.
/// </summary>
public class WebRequest
{
	public enum StatusCodes
	{
		OK,
		Failed
	}

	public class Result
	{
		public string response;
		public StatusCodes status;
		// The HTTP status, or -1 when the server could not be reached.
		public int statusCode;
		public string error;

		/// <summary>
		/// Null when there is no response text.
		/// </summary>
		public JSONNode GetResponseAsJSON()
		{
			return JSON.Parse(response ?? string.Empty);
		}

		/// <summary>
		/// An empty object when the response is not one, so it can always be logged.
		/// </summary>
		public JSONClass GetResponseAsJsonObject()
		{
			JSONNode node = GetResponseAsJSON();
			return (object)node == null || node.AsObject == null ? new JSONClass() : node.AsObject;
		}
	}

	public class WebRequestCallback
	{
		public Action<Result> onSuccess;
		public Action<Result> onFailure;

		public WebRequestCallback(Action<Result> onSuccess, Action<Result> onFailure)
		{
			this.onSuccess = onSuccess;
			this.onFailure = onFailure;
		}
	}

	private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

	public void Execute(string url, Dictionary<string, string> parameters, WebRequestCallback callback, bool onMainThread)
	{
		Execute(url, parameters, callback, null, onMainThread);
	}

	public void Execute(string url, Dictionary<string, string> parameters, WebRequestCallback callback, Dictionary<string, string> headers, bool onMainThread)
	{
		var message = new HttpRequestMessage(HttpMethod.Post, url);
		// The form is copied now, so later changes to the caller's dictionary don't reach this request.
		message.Content = new FormUrlEncodedContent(new Dictionary<string, string>(parameters));
		if (headers == null || !headers.ContainsKey("client_session"))
		{
			message.Headers.Add("client_session", MHSessionID.Get());
		}
		if (headers != null)
		{
			foreach (var header in headers) message.Headers.Add(header.Key, header.Value);
		}

		Task<Result> task = Send(message);
		if (onMainThread)
		{
			Jalbelio.Base.MHModel.mono.StartCoroutine(DeliverWhenDone(task, callback));
		}
		else
		{
			task.ContinueWith(done => Deliver(done.Result, callback));
		}
	}

	private static async Task<Result> Send(HttpRequestMessage message)
	{
		var result = new Result();
		try
		{
			using (HttpResponseMessage answer = await client.SendAsync(message))
			{
				result.statusCode = (int)answer.StatusCode;
				result.response = await answer.Content.ReadAsStringAsync();
				result.status = answer.IsSuccessStatusCode ? StatusCodes.OK : StatusCodes.Failed;
				if (!answer.IsSuccessStatusCode) result.error = answer.ReasonPhrase;
			}
		}
		catch (Exception e)
		{
			result.statusCode = -1;
			result.status = StatusCodes.Failed;
			result.error = e.Message;
		}
		return result;
	}

	private static IEnumerator DeliverWhenDone(Task<Result> task, WebRequestCallback callback)
	{
		while (!task.IsCompleted) yield return null;
		Deliver(task.Result, callback);
	}

	private static void Deliver(Result result, WebRequestCallback callback)
	{
		if (result.status == StatusCodes.OK)
		{
			callback.onSuccess(result);
		}
		else
		{
			callback.onFailure(result);
		}
	}
}

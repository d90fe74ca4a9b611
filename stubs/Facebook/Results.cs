// Stand-in for the Facebook SDK's result types (Facebook.Unity): what the sign-in stand-in hands to callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { IList<object> ResultList { get; } Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IAppLinkResult : IResult { string Url { get; } }

	internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; }
		public IDictionary<string, object> ResultDictionary { get; }
		public string RawResult { get; }
		/// <summary>
		/// Cancelled is always false in this stub, while the Facebook SDK's results report true
		/// when the user cancels the dialog.
		/// </summary>
		public bool Cancelled => false;
		public AccessToken AccessToken { get; init; }
		public IList<object> ResultList => ResultDictionary != null && ResultDictionary.TryGetValue("data", out object data) ? data as IList<object> : null;
		public Texture2D Texture { get; init; }
		public string RequestID { get; init; }
		public IEnumerable<string> To { get; init; }

		internal Result(string rawResult, string error = null)
		{
			RawResult = rawResult;
			Error = error;
			ResultDictionary = FacebookAccount.Parse(rawResult);
		}
	}
}

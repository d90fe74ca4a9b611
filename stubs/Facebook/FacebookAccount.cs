// Stand-in for Facebook's servers behind the SDK: the account of fb-account.json signs in, and Graph calls and app requests answer from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	internal static class FacebookAccount
	{
		static JObject account;
		static List<JObject> requests = new List<JObject>();

		/// <summary>Reads the stand-in account (copied beside the assemblies) afresh at each FB.Init.</summary>
		internal static void Load()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Facebook", "fb-account.json");
			account = File.Exists(path) ? (JObject)Read(File.ReadAllText(path)) : null;
			if (account == null)
				Debug.LogError("[Facebook stand-in] no account settings at " + path);
			requests = account?["apprequests"]?.Children<JObject>().Select(r => (JObject)r.DeepClone()).ToList() ?? new List<JObject>();
		}

		static IEnumerable<JObject> Friends => account?["friends"]?.Children<JObject>() ?? Enumerable.Empty<JObject>();

		internal static Result LogIn(List<string> asked)
		{
			// Login never asks the player here and cannot be cancelled: with the account file
			// present it succeeds, and any asked permission missing from the file comes back as
			// declined.
			if (account == null)
				return Fail("No stand-in Facebook account", "OAuthException", 1);
			HashSet<string> allowed = new HashSet<string>(account["permissions"]?.Values<string>() ?? Enumerable.Empty<string>()) { "public_profile" };
			List<string> wanted = asked.Append("public_profile").Distinct().ToList();
			List<string> granted = (AccessToken.CurrentAccessToken?.Permissions ?? Enumerable.Empty<string>()).Union(wanted.Where(allowed.Contains)).ToList();
			List<string> declined = wanted.Where(p => !allowed.Contains(p)).ToList();
			var token = new AccessToken(Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)), (string)account["id"],
				DateTime.UtcNow.AddDays(60), granted, DateTime.UtcNow);
			AccessToken.Store(token);
			var raw = new JObject
			{
				["access_token"] = token.TokenString,
				["user_id"] = token.UserId,
				["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds().ToString(),
				["permissions"] = string.Join(",", granted),
				["declined_permissions"] = string.Join(",", declined)
			};
			return new Result(raw.ToString(Formatting.None)) { AccessToken = token };
		}

		internal static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (token == null || account == null)
				return Fail("An active access token must be used to query information about the current user.", "OAuthException", 2500);
			string[] pathAndQuery = query.Split('?', 2);
			Dictionary<string, string> args = (pathAndQuery.Length > 1 ? pathAndQuery[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
				.Select(a => a.Split('=', 2)).GroupBy(a => Uri.UnescapeDataString(a[0]))
				.ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.Last().Length > 1 ? g.Last()[1] : ""));
			if (formData != null)
				foreach (var pair in formData)
					args[pair.Key] = pair.Value;
			string[] path = pathAndQuery[0].Trim('/').Split('/');
			string id = path[0] == "me" ? token.UserId : path[0];
			string edge = path.Length > 1 ? path[1] : null;
			args.TryGetValue("fields", out string fields);

			if (method == HttpMethod.DELETE && edge == null)
			{
				int removed = requests.RemoveAll(r => (string)r["id"] == id || id.StartsWith((string)r["id"] + "_"));
				return removed > 0 ? Ok(new JObject { ["success"] = true }) : Fail("Unsupported delete request.", "GraphMethodException", 100);
			}
			JObject person = id == token.UserId ? account : Friends.FirstOrDefault(f => (string)f["id"] == id);
			if (method != HttpMethod.GET || person == null)
				return Fail("Unsupported " + method.ToString().ToLowerInvariant() + " request.", "GraphMethodException", 100);
			bool isMe = person == account;
			switch (edge)
			{
				case null:
					return Ok(Pick(person, fields ?? "id,name"));
				case "friends" when isMe:
					JObject[] friends = token.Permissions.Contains("user_friends") ? Friends.Select(f => Pick(f, fields ?? "id,name")).ToArray() : new JObject[0];
					// total_count here is the number of friends listed, whereas Graph's summary
					// counts all of the person's friends, including those who do not use the app.
					return Ok(new JObject { ["data"] = new JArray(friends), ["summary"] = new JObject { ["total_count"] = friends.Length } });
				case "permissions" when isMe:
					return Ok(new JObject { ["data"] = new JArray(token.Permissions.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) });
				case "apprequests" when isMe:
					return Ok(new JObject { ["data"] = new JArray(requests.Select(r => r.DeepClone())) });
				case "picture":
					if (args.TryGetValue("redirect", out string redirect) && (redirect == "false" || redirect == "0"))
						return Ok(new JObject { ["data"] = Picture(person)["data"] });
					int width = args.TryGetValue("width", out string w) && int.TryParse(w, out int pw) ? pw : 50;
					int height = args.TryGetValue("height", out string h) && int.TryParse(h, out int ph) ? ph : width;
					// An image request answers with a blank texture of the asked size, 50 wide by
					// default and as tall as it is wide, rather than the profile picture.
					return new Result("{}") { Texture = new Texture2D(width, height) };
			}
			return Fail("Unsupported get request.", "GraphMethodException", 100);
		}

		internal static Result AppRequest(List<string> to, List<string> excluded, int? maxRecipients)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (token == null || account == null)
				return Fail("An active access token must be used.", "OAuthException", 2500);
			// With no recipients named, the player picks every friend the dialog offers.
			IEnumerable<string> recipients = (to ?? Friends.Select(f => (string)f["id"]).ToList()).Where(r => !excluded.Contains(r));
			if (maxRecipients.HasValue)
				recipients = recipients.Take(maxRecipients.Value);
			string[] sent = recipients.ToArray();
			if (sent.Length == 0)
				return Fail("No recipients", "FacebookApiException", 100);
			string requestId = RandomNumberGenerator.GetInt32(100000000, int.MaxValue).ToString() + RandomNumberGenerator.GetInt32(1000000, 9999999);
			var raw = new JObject { ["request"] = requestId, ["to"] = new JArray(sent) };
			return new Result(raw.ToString(Formatting.None)) { RequestID = requestId, To = sent };
		}

		// The top-level fields asked for ("id,name,picture.width(100){url}"), as Graph answers them.
		static JObject Pick(JObject person, string fields)
		{
			var result = new JObject();
			int depth = 0, start = 0;
			var names = new List<string>();
			for (int i = 0; i <= fields.Length; i++)
			{
				char c = i < fields.Length ? fields[i] : ',';
				if (c == '{' || c == '(') depth++;
				else if (c == '}' || c == ')') depth--;
				else if (c == ',' && depth == 0)
				{
					// Only the top-level name is kept, so modifiers such as width(100) and
					// sub-field lists are ignored and the stored picture comes back whole; a field
					// the person lacks is left out, where Graph reports an error.
					names.Add(fields.Substring(start, i - start).Trim().Split('.', '{', '(')[0]);
					start = i + 1;
				}
			}
			foreach (string name in names)
			{
				if (name == "picture")
					result[name] = Picture(person);
				else if (person[name] != null && name != "friends" && name != "permissions" && name != "apprequests")
					result[name] = person[name].DeepClone();
			}
			return result;
		}

		static JObject Picture(JObject person) => (JObject)person["picture"]?.DeepClone()
			?? new JObject { ["data"] = new JObject { ["is_silhouette"] = true, ["url"] = "", ["width"] = 50, ["height"] = 50 } };

		static Result Ok(JObject body) => new Result(body.ToString(Formatting.None));

		static Result Fail(string message, string type, int code) =>
			new Result(new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = type, ["code"] = code } }.ToString(Formatting.None), message);

		/// <summary>The result dictionary as the SDK hands it: Dictionary, List, string, long, double, bool.</summary>
		internal static IDictionary<string, object> Parse(string raw) => string.IsNullOrEmpty(raw) ? null : Plain(Read(raw)) as IDictionary<string, object>;

		static JToken Read(string json) => JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

		static object Plain(JToken token) => token switch
		{
			JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
			JArray a => a.Select(Plain).ToList(),
			JValue v when v.Type == JTokenType.Integer => Convert.ToInt64(v.Value),
			JValue v when v.Type == JTokenType.Float => Convert.ToDouble(v.Value),
			JValue v => v.Value,
			_ => null
		};
	}
}

// Stand-in for the game's own server: answers the client's commands on 127.0.0.1 from a small JSON state file.
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Usage: GameServer [port (8642)] [state file (gameserver-state.json)] [catalogue (catalogue.json beside it)]. POST: form field "commands" holding one
/// command {cmd, id, params} or an array of them; the reply is an array with one element per command.
/// GET /blank.html: the internet check, an empty page. GET /ip-api/json: the country lookup. Stops on Ctrl+C, SIGTERM, a "quit" line or a closed stdin pipe.
/// </summary>
static partial class GameServer
{
	const string VerifyPath = "/blank.html";
	const string CountryPath = "/ip-api/json";
	static string statePath;
	static JObject state;       // players by ca_uid, the device and Facebook indexes, credited receipts, counters
	static JObject catalogue;   // catalogue.json
	static JObject init;        // the shared part of game init: catalogue "init", overridden by the bundled first-run init
	static readonly Dictionary<int, JObject> levels = new Dictionary<int, JObject>();
	static readonly List<JObject> subLevels = new List<JObject>();
	static readonly Random random = new Random();

	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
		statePath = Path.GetFullPath(args.Length > 1 ? args[1] : "gameserver-state.json");
		LoadData(args.Length > 2 ? Path.GetFullPath(args[2]) : Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
		state = File.Exists(statePath) ? JObject.Parse(File.ReadAllText(statePath)) : new JObject();
		foreach (string key in new[] { "players", "devices", "facebook", "receipts" })
			if (state[key] == null)
				state[key] = new JObject();

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		CancellationTokenSource stop = new CancellationTokenSource();
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Cancel(); };
		using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Cancel(); });
		bool stdinIsPipe = Console.IsInputRedirected && (new FileInfo("/proc/self/fd/0").LinkTarget ?? "").StartsWith("pipe:");
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
			if (line != null || stdinIsPipe)
				stop.Cancel();
		}) { IsBackground = true }.Start();

		Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
		while (!stop.IsCancellationRequested)
		{
			Task<HttpListenerContext> next = listener.GetContextAsync();
			try
			{
				next.Wait(stop.Token);
			}
			catch (OperationCanceledException)
			{
				break;
			}
			Serve(next.Result);
		}
		listener.Stop();
		Console.WriteLine("stopped");
		return 0;
	}

	static void LoadData(string cataloguePath)
	{
		string folder = AppContext.BaseDirectory;
		catalogue = JObject.Parse(File.ReadAllText(cataloguePath));
		init = (JObject)catalogue["init"];
		string data = Path.Combine(folder, "InitData");
		string first = Directory.Exists(data) ? Directory.GetFiles(data, "HexaGameInit_first*").FirstOrDefault() : null;
		if (first != null && JToken.Parse(File.ReadAllText(first)) is JArray firstInit && firstInit.Count > 0 && firstInit[0]["result"] is JObject bundled)
			foreach (JProperty property in bundled.Properties())
			{
				// Option lists merge by option_id, the package list by pid and the ad list by ad_type (the bundled entries
				// win); other keys are replaced.
				string key = property.Name.EndsWith("ptionList") ? "option_id" : property.Name == "packageList" ? "pid" : property.Name == "ADList" ? "ad_type" : null;
				if (key != null && init[property.Name] is JArray options)
				{
					List<JObject> bundledRows = property.Value.Children<JObject>().ToList();
					options.Children<JObject>().Where(o => bundledRows.Any(b => (string)b[key] == (string)o[key])).ToList().ForEach(o => o.Remove());
					bundledRows.ForEach(options.Add);
				}
				else
					init[property.Name] = property.Value;
			}

		// Level maps (star thresholds, champion and treasure maps): [{gameRankList, subGameList}], plain JSON or, as the
		// game bundles it, a 4-byte length and then BZip2.
		string levelFile = Directory.Exists(data) ? Directory.GetFiles(data, "GameLevelData.*").FirstOrDefault() : null;
		if (levelFile != null)
		{
			byte[] bytes = File.ReadAllBytes(levelFile);
			string text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
			if (!text.TrimStart().StartsWith("["))
				text = new StreamReader(new BZip2InputStream(new MemoryStream(bytes, 4, bytes.Length - 4)), Encoding.UTF8).ReadToEnd();
			JObject levelData = (JObject)JArray.Parse(text)[0];
			foreach (JObject map in levelData["gameRankList"].Children<JObject>())
				levels[I(map["gid"])] = map;
			subLevels.AddRange(levelData["subGameList"]?.Children<JObject>() ?? Enumerable.Empty<JObject>());
			if (Option("MAX_LEVEL") == null)
				((JArray)init["optionList"]).Add(new JObject { ["oid"] = 0, ["option_id"] = "MAX_LEVEL", ["option_value"] = levels.Count.ToString() });
		}
		Console.WriteLine("catalogue loaded; {0} level maps; first-run init {1}", levels.Count, first != null ? "merged" : "absent");
	}

	static void Serve(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		int status = 200;
		string body = string.Empty, names = string.Empty;
		try
		{
			if (request.HttpMethod == "GET" && request.Url.AbsolutePath == VerifyPath)
				body = string.Empty;
			else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == CountryPath)
				body = Country(request.RemoteEndPoint.Address.ToString()).ToString(Formatting.None);
			else if (request.HttpMethod != "POST")
				status = 404;
			else
			{
				string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
				string commands = FormField(request.ContentType ?? string.Empty, text, "commands");
				if (commands == null)
					status = 400;
				else
				{
					JToken parsed = JToken.Parse(commands);
					names = "[" + string.Join(",", (parsed as JArray ?? new JArray(parsed)).Select(c => (string)(c as JObject)?["cmd"])) + "] ";
					body = Answer(parsed).ToString(Formatting.None);
					Save();
				}
			}
		}
		catch (Exception e) when (e is JsonException || e is InvalidCastException)
		{
			status = 400;
			body = e.Message;
		}
		Console.WriteLine("{0} {1} {2}-> {3} {4}", request.HttpMethod, request.Url.AbsolutePath, names, status, body.Length > 300 ? body.Substring(0, 300) + "…" : body);
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.StatusCode = status;
		context.Response.ContentType = status == 200 && bytes.Length > 0 ? "application/json; charset=utf-8" : "text/plain";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	/// <summary>
	/// Stand-in for the outside IP-location service the consent check asks: the caller's address looked up in
	/// the catalogue's "countries" table; an address not in it has no country.
	/// </summary>
	static JObject Country(string address) => catalogue["countries"]?[address] is JToken code
		? new JObject { ["status"] = "success", ["countryCode"] = code }
		: new JObject { ["status"] = "fail", ["message"] = "no country for " + address };

	/// <summary>A field of a url-encoded or multipart form body.</summary>
	static string FormField(string contentType, string body, string name)
	{
		int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (at < 0)
		{
			foreach (string pair in body.Split('&'))
			{
				string[] parts = pair.Split('=', 2);
				if (parts.Length == 2 && Uri.UnescapeDataString(parts[0].Replace('+', ' ')) == name)
					return Uri.UnescapeDataString(parts[1].Replace('+', ' '));
			}
			return null;
		}
		string boundary = "--" + contentType.Substring(at + 9).Split(';')[0].Trim('"', ' ');
		foreach (string part in body.Split(boundary))
		{
			int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			if (split >= 0 && part.Substring(0, split).Contains("name=\"" + name + "\""))
				return part.Substring(split + 4, Math.Max(0, part.Length - split - 4 - (part.EndsWith("\r\n") ? 2 : 0)));
		}
		return null;
	}

	static void Save()
	{
		string temp = statePath + ".tmp";
		File.WriteAllText(temp, state.ToString(Formatting.Indented));
		File.Move(temp, statePath, true);
	}

	/// <summary>One reply element per command, in order; each carries the command's id and a success flag.</summary>
	static JArray Answer(JToken commands)
	{
		List<JObject> list = commands is JArray array ? array.Children<JObject>().ToList() : new List<JObject> { (JObject)commands };
		JArray reply = new JArray();
		for (int index = 0; index < list.Count; index++)
		{
			JObject command = list[index];
			string name = (string)command["cmd"] ?? string.Empty;
			// get_tilting_pp's element is the bare value, a string the client parses: 0 skips the consent step,
			// 1 asks, 2 and up accept for the player (catalogue "tiltingPP").
			if (name == "get_tilting_pp")
			{
				reply.Add((string)catalogue["tiltingPP"] ?? "1");
				continue;
			}
			Request r = new Request { Command = command, Params = command["params"] as JObject ?? new JObject() };
			r.Player = FindPlayer((string)(r.Params["ca_uid"] ?? command["ca_uid"]));
			JObject result;
			if (!Handlers.TryGetValue(name, out Func<Request, JObject> handler))
				result = Fail("unknown command");
			else if (r.Player == null && !WithoutAccount.Contains(name))
				result = Fail("no account");
			else
			{
				try
				{
					result = handler(r);
				}
				catch (Exception e) when (e is NullReferenceException || e is InvalidCastException || e is FormatException || e is ArgumentException)
				{
					result = Fail("bad params: " + e.Message);
				}
			}

			JObject element = new JObject { ["id"] = command["id"] ?? index };
			foreach (JProperty property in result.Properties().ToList())
				element[property.Name] = property.Value;
			if (element["success"] == null)
				element["success"] = true;
			reply.Add(element);
		}
		return reply;
	}

	class Request
	{
		public JObject Command;
		public JObject Params;
		public JObject Player;
		public int Int(string key, int fallback = 0) => I(Params[key], fallback);
		public string Str(string key) => (string)Params[key] ?? string.Empty;
	}

	static JObject FindPlayer(string caUID) => caUID == null ? null : state["players"][caUID] as JObject;

	static JObject Ok(JToken result = null) => result == null ? new JObject { ["success"] = true } : new JObject { ["success"] = true, ["result"] = result };
	static JObject Fail(string message) => new JObject { ["success"] = false, ["message"] = message };

	/// <summary>An int from a JSON number or a numeric string.</summary>
	static int I(JToken token, int fallback = 0)
	{
		if (token == null || token.Type == JTokenType.Null)
			return fallback;
		if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
			return (int)token;
		return int.TryParse((string)token, out int value) ? value : fallback;
	}

	static string Option(string id) => (string)init["optionList"]?.FirstOrDefault(o => (string)o["option_id"] == id)?["option_value"];
	static int OptionInt(string id, int fallback) => int.TryParse(Option(id), out int value) ? value : fallback;
	static JObject Find(JToken list, string key, int value) => list?.Children<JObject>().FirstOrDefault(o => I(o[key]) == value);
	static string Date(long unix) => DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
}

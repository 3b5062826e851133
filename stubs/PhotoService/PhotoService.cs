// Stand-in for the online photo service behind Service.URL, which can't be reached from here.
// It keeps its accounts, tokens and albums in memory, answers the requests that
// Upload.RalroTixExternalAPI sends, and writes each uploaded photo to a folder as a file.
//
//   mono PhotoService.exe PORT FOLDER KEYS EMAIL PASSWORD [EMAIL PASSWORD ...]
//
// KEYS is the query string that every request must carry (the program's Keys setting).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace Stubs
{
	public class PhotoService
	{
		private class Album
		{
			public int ID;
			public String Owner;						// email of the account
			public String Name;
			public String Created;
			public int Photos;
		}

		private HttpListener _listener;
		private String _folder;							// uploaded photos
		private NameValueCollection _keys;				// required authentication parameters
		private Dictionary<String, String> _accounts;	// email -> password
		private Dictionary<String, String> _tokens;		// token -> email
		private List<Album> _albums;
		private int _pid;

		//-- Constructor

		// accounts holds email and password pairs
		public PhotoService(int port, String folder, String keys, IList<String> accounts)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
			_folder = Directory.CreateDirectory(folder).FullName;
			_keys = HttpUtility.ParseQueryString(keys);
			_accounts = new Dictionary<String, String>();
			for(int i = 0; i + 1 < accounts.Count; i += 2)
				_accounts[accounts[i]] = accounts[i + 1];
			_tokens = new Dictionary<String, String>();
			_albums = new List<Album>();
		}

		static void Main(String[] args)
		{
			PhotoService service = new PhotoService(int.Parse(args[0]), args[1], args[2], new List<String>(args).GetRange(3, args.Length - 3));

			service.Start();
			Console.WriteLine("Stand-in photo service on http://127.0.0.1:{0}/, photos in {1}", args[0], service._folder);
			Thread.Sleep(Timeout.Infinite);
		}

		//-- Public Services

		public void Start()
		{
			Thread thread = new Thread(Run);

			_listener.Start();
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		//-- Requests, answered one at a time

		private void Run()
		{
			HttpListenerContext context = null;

			for(;;) {
				try {
					context = _listener.GetContext();
				} catch(Exception) {
					return;							// stopped
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			NameValueCollection q = context.Request.QueryString;
			byte[] body = null;

			if(context.Request.HttpMethod == "POST") {
				using(StreamReader r = new StreamReader(context.Request.InputStream))
					q = HttpUtility.ParseQueryString(r.ReadToEnd());
			}
			foreach(String key in _keys) {
				if(q[key] != _keys[key])
					context.Response.StatusCode = 403;
			}
			body = Encoding.UTF8.GetBytes(context.Response.StatusCode == 403 ? "" : Call(q));
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		private String Call(NameValueCollection q)
		{
			String function = q["function"] ?? "";
			String email = null;
			String token = null;
			Album album = null;
			StringBuilder xml = null;
			byte[] image = null;

			if(function == "getToken") {
				email = q["customer_email"] ?? "";
				if(!_accounts.ContainsKey(email) || Md5(_accounts[email]) != q["customer_password"])
					return "";
				token = Guid.NewGuid().ToString("N");
				_tokens[token] = email;
				return token;
			}
			if(!_tokens.TryGetValue(q["token"] ?? "", out email))
				return Reply(function, "error_message", "Unknown token");

			if(function == "getAlbums") {
				xml = new StringBuilder("<getAlbums>");
				foreach(Album a in _albums) {
					if(a.Owner == email)
						xml.AppendFormat("<album><aid>{0}</aid><name>{1}</name><created>{2}</created><photo_count>{3}</photo_count></album>",
							a.ID, SecurityElement.Escape(a.Name), a.Created, a.Photos);
				}
				return xml.Append("</getAlbums>").ToString();
			}
			if(function == "createAlbum") {
				if(String.IsNullOrEmpty(q["album_name"]))
					return Reply(function, "error_message", "No album name");
				album = new Album();
				album.ID = _albums.Count + 1;
				album.Owner = email;
				album.Name = q["album_name"];
				album.Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				_albums.Add(album);
				return Reply(function, "aid", album.ID.ToString());
			}
			if(function == "uploadImage") {
				album = _albums.Find(a => a.ID.ToString() == q["album_id"] && a.Owner == email);
				if(album == null)
					return Reply(function, "error_message", "Unknown album");
				image = Convert.FromBase64String(q["image"] ?? "");
				_pid++;
				File.WriteAllBytes(Path.Combine(_folder, String.Format("{0}-{1}-{2}", album.ID, _pid, Path.GetFileName(q["file_name"]))), image);
				album.Photos++;
				return Reply(function, "pid", _pid.ToString());
			}
			return Reply(function, "error_message", "Unknown function");
		}

		private static String Reply(String function, String tag, String text)
		{
			return String.Format("<{0}><{1}>{2}</{1}></{0}>", function, tag, SecurityElement.Escape(text));
		}

		// Lower-case hex MD5 of the UTF-8 password, as the program sends it
		private static String Md5(String password)
		{
			using(MD5 h = MD5.Create())
				return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(password))).ToLower().Replace("-", "");
		}
	}
}

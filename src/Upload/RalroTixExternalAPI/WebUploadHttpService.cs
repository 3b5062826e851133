/*
 * Client for a web service that merges the Keys authentication parameters with each call's own
 * arguments. Request(args) sends them as a query string built by Url and returns the response
 * stream. The file overload base64-encodes an image into one form field, posts everything to URL
 * and returns the whole response in memory. Error is the service's exception type and Album holds
 * one album's fields.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.IO;
using System.Net;

namespace Upload.RalroTixExternalAPI
{
	//------------------------------------------------------------------------
	// LORRETRA IMAGINE SDK
	//------------------------------------------------------------------------
	// Service object
	//------------------------------------------------------------------------
	public class Service
	{
		//-- Public Properties ---------------------------------------------

		public string URL;								// service url
		public string WebPage;							// web page url

		public NameValueCollection Keys;				// authentication parameters


		//-- Public Services -----------------------------------------------

		// Compose service url from URL string and query parameters
		public static string Url(string url, NameValueCollection q)
		{
			IEnumerator keys = null;
			String k = null;
			String d = null;

			// Starts with & when url already has a query. For example, "svc?x=1" with a = "b c"
			// gives "svc?x=1&a=b%20c". Only values are escaped; keys are added as they are.
			d = (url.Contains("?")?"&":"?");
			keys = q.Keys.GetEnumerator();
			while(keys.MoveNext()) {
				k = (String)keys.Current;
				url += d+k+"="+Uri.EscapeDataString(q[k]);
				d = "&";
			}
			return url;
		}

		// Post file to service object
		public Stream Request(NameValueCollection args, String name, FileInfo image)
		{
			NameValueCollection r = null;
			String data = null;
			BinaryReader reader = null;
			byte[] chunk = null;
			WebClient c = null;

			// Keys are copied first, so args never change the shared Keys; an added name that is
			// already present gets a second value.
			r = new NameValueCollection(Keys);
			r.Add(args);
			data = String.Empty;
			reader = new BinaryReader(image.OpenRead());
			try {
				// 0x7800 (30720) is a multiple of 3, so each chunk encodes without padding and the
				// pieces join into one valid base64 string. A short or empty chunk marks the end
				// of the file.
				while((chunk = reader.ReadBytes(0x7800)) != null) {
					data += Convert.ToBase64String(chunk, 0, chunk.Length);
					if(chunk.Length < 0x7800) break;
				}
			} finally {
				reader.Close();
			}
			r.Add(name, data);
			c = new WebClient();
			try {
				return new MemoryStream(c.UploadValues(URL, r));
			} finally {
				c.Dispose();
			}
		}

		// Request data from service object
		public Stream Request(NameValueCollection args)
		{
			NameValueCollection t = null;
			WebClient c = null;

			t = new NameValueCollection(Keys);
			t.Add(args);
			c = new WebClient();
			try {
				return c.OpenRead(Url(URL, t));
			} finally {
				c.Dispose();
			}
		}

	}

	//------------------------------------------------------------------------
	// Exception
	//------------------------------------------------------------------------
	public class Error : System.Exception
	{
		public Error(String message)
			: base(message)
		{
		}
		public Error()
			: base("")
		{
		}
	}

	//------------------------------------------------------------------------
	// Album
	//------------------------------------------------------------------------
	public class Album
	{
		public int ID;					// album id
		public String Name;				// album name
		public String Created;			// create datetime
		public int Photos;				// number of photos
	}

}

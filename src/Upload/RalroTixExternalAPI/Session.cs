/*
 * Wraps a token-based session with a remote Service. `with` logs in by sending the email and a hex
 * MD5 hash of the password, and keeps the whole reply body as the token. Every later call sends
 * that token, as "token" for API calls or "wtoken" when opening the web page. XML replies are
 * parsed either by hand in GetAlbums or through Reply.ReadInt for a single integer. Releasing or
 * disposing only clears the token locally, so calls made afterwards pass a null token value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Upload.RalroTixExternalAPI
{
    public partial class Session : IDisposable
    {
        private Service _host;

        private string _token;

        private Session(Service host, string token)
        {
            _host = host;
            _token = token;
        }

        /// <summary>
        /// Returns null instead of throwing when the server replies with an empty body, so callers
        /// must check the result before use.
        /// </summary>
        public static Session with(Service host, string email, string passwd)
        {
            NameValueCollection args = new NameValueCollection();
            byte[] passHash = null;
            string token = null;
            args.Add("function", "getToken");
            args.Add("customer_email", email);
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                passHash = md5.ComputeHash(Encoding.UTF8.GetBytes(passwd));
                // BitConverter.ToString gives uppercase pairs joined by dashes, such as "9F-0A-…";
                // lowercasing and removing the dashes turns the 16 hash bytes into 32 hex
                // characters like "9f0a…".
                args.Add("customer_password", BitConverter.ToString(passHash).ToLower().Replace("-", ""));
                using (StreamReader reader = new StreamReader(host.Request(args)))
                {
                    token = reader.ReadToEnd();
                }
                if (!string.IsNullOrEmpty(token))
                {
                    return new Session(host, token);
                }
                else
                {
                    return null;
                }
            }
        }

        private void DisposeManaged()
        {
            ReleaseToken();
        }

        /// <summary>
        /// Expects a getAlbums root whose children are album elements or an error_message. Each
        /// album's child elements are collected as text into a map keyed by element name.
        /// </summary>
        public Album[] GetAlbums()
        {
            Hashtable map = null;
            Album album = null;
            NameValueCollection args = new NameValueCollection();
            List<Album> list = null;
            string name = null;
            args.Add("token", _token);
            args.Add("function", "getAlbums");
            using (XmlTextReader reader = new XmlTextReader(_host.Request(args)))
            {
                list = new List<Album>();
                // Steps past the XML declaration, whitespace and similar nodes to the first
                // element, which must be the root.
                while (reader.Read() && (reader.NodeType != XmlNodeType.Element))
                {
                }
                if (reader.Name != "getAlbums")
                {
                    throw new Error();
                }
                // Moves into the root's content; the loop below ends at the root's end tag.
                reader.Read();
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Skip();                          
                        continue;
                    }
                    if (reader.Name == "error_message")
                    {
                        throw new Error(reader.ReadString());
                    }
                    if (reader.Name == "album")
                    {
                        map = new Hashtable();
                        // Reads the album's children until the album's own end tag.
                        while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement))
                        {
                            if (reader.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            name = reader.Name;
                            map[name] = reader.ReadString();
                            // ReadString stops on the child's end tag only for plain text content;
                            // a nested element leaves the reader on an element start, which is
                            // rejected here.
                            if (reader.NodeType != XmlNodeType.EndElement)
                            {
                                throw new Error();
                            }
                        }
                        // Only aid is checked; a missing name or created gives null, while a
                        // missing photo_count makes int.Parse throw.
                        if (string.IsNullOrEmpty(map["aid"] as string))
                        {
                            throw new Error();
                        }
                        album = new Album();
                        album.ID = int.Parse(map["aid"] as string);
                        album.Name = map["name"] as string;
                        album.Created = map["created"] as string;
                        album.Photos = int.Parse(map["photo_count"] as string);
                        list.Add(album);
                    }
                    // Moves past the album's end tag, or skips any other element together with its
                    // content.
                    reader.Skip();
                }
                return list.ToArray();
            }
        }

        public Album CreateAlbum(string name)
        {
            NameValueCollection args = new NameValueCollection();
            Album album = null;
            args.Add("token", _token);
            args.Add("function", "createAlbum");
            args.Add("album_name", name);
            album = new Album();
            album.Name = name;
            // The ID comes from the aid value in the createAlbum reply; the name is taken from the
            // argument, and Created and Photos keep their defaults.
            album.ID = Reply.ReadInt(_host.Request(args), "createAlbum", "aid");
            return album;
        }

        public int UploadImage(int albumID, string filename, FileInfo image)
        {
            NameValueCollection args = new NameValueCollection();
            args.Add("token", _token);
            args.Add("function", "uploadImage");
            args.Add("album_id", albumID.ToString());
            args.Add("file_name", filename);
            // The file is sent with the request under the field name "image", and the new image's
            // pid from the uploadImage reply is returned.
            return Reply.ReadInt(_host.Request(args, "image", image), "uploadImage", "pid");
        }

        public void OpenAlbum(int albumID)
        {
            NameValueCollection args = new NameValueCollection();
            // The web page takes the token as "wtoken", not "token"; the built URL is handed to
            // Process.Start to open.
            args.Add("wtoken", _token);
            args.Add("album", albumID.ToString());
            Process.Start(Service.Url(_host.WebPage, args));
        }

        // Methods
        public void ReleaseToken()
        {
            _token = null;
        }
        // Properties
        public Service Host
        {
            get
            {
                return _host;
            }
        }
        /// <summary>
        /// Both branches end by clearing the token; disposing only decides whether this goes
        /// through DisposeManaged.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseToken();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

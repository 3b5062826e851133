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

        public static Session with(Service host, string email, string passwd)
        {
            NameValueCollection args = null;
            MD5CryptoServiceProvider h = null;
            StreamReader getReader = default(StreamReader);
            string read1;
            byte[] passHash = null;
            read1 = null;
            args = new NameValueCollection();            
            args.Add("function", "getToken");
            args.Add("customer_email", email);
            using (h = new MD5CryptoServiceProvider())
            {
                passHash = h.ComputeHash(Encoding.UTF8.GetBytes(passwd));
                args.Add("customer_password", BitConverter.ToString(passHash).ToLower().Replace("-", ""));
                using (getReader = new StreamReader(host.Request(args)))
                {
                    read1 = getReader.ReadToEnd();
                }
                if (!string.IsNullOrEmpty(read1))
                {
                    return new Session(host, read1);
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

        public Album[] GetAlbums()
        {
            XmlTextReader m_reader;
            Hashtable map;
            Album album;
            NameValueCollection args = null;
            m_reader = null;
            List<Album> list = null;
            map = null;
            string n = null;
            album = null;
            args = new NameValueCollection();            
            args.Add("token", _token);
            args.Add("function", "getAlbums");
            using (m_reader = new XmlTextReader(_host.Request(args)))
            {
                list = new List<Album>();
                while (m_reader.Read() && (m_reader.NodeType != XmlNodeType.Element))
                {
                }
                if (m_reader.Name != "getAlbums")
                {
                    throw new Error();
                }
                m_reader.Read();
                while (m_reader.NodeType != XmlNodeType.EndElement)
                {
                    if (m_reader.NodeType != XmlNodeType.Element)
                    {
                        m_reader.Skip();                          
                        continue;
                    }
                    if (m_reader.Name == "error_message")
                    {
                        throw new Error(m_reader.ReadString());
                    }
                    if (m_reader.Name == "album")
                    {
                        map = new Hashtable();
                        while (m_reader.Read() && (m_reader.NodeType != XmlNodeType.EndElement))
                        {
                            if (m_reader.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            n = m_reader.Name;
                            map[n] = m_reader.ReadString();
                            if (m_reader.NodeType != XmlNodeType.EndElement)
                            {
                                throw new Error();
                            }
                        }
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
                    m_reader.Skip();
                }
                return list.ToArray();
            }
        }

        public Album CreateAlbum(string name)
        {
            NameValueCollection args = null;
            Album album = null;
            args = new NameValueCollection();                  
            args.Add("token", _token);
            args.Add("function", "createAlbum");
            args.Add("album_name", name);
            album = new Album();
            album.Name = name;
            album.ID = Reply.ReadInt(_host.Request(args), "createAlbum", "aid");
            return album;
        }

        public int UploadImage(int albumID, string filename, FileInfo image)
        {
            NameValueCollection args = null;
            args = new NameValueCollection();            
            args.Add("token", _token);
            args.Add("function", "uploadImage");
            args.Add("album_id", albumID.ToString());
            args.Add("file_name", filename);
            return Reply.ReadInt(_host.Request(args, "image", image), "uploadImage", "pid");
        }

        public void OpenAlbum(int albumID)
        {
            NameValueCollection args = null;
            args = new NameValueCollection();            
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
        protected virtual void Dispose(bool a)
        {
            if (a)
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

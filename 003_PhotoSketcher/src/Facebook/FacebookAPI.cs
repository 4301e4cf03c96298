using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Facebook
{
    /// <summary>
    /// Calls the Graph API at the address in the settings (FacebookGraphUrl) with an access token.
    /// </summary>
    public class FacebookAPI
    {
        private readonly string accessToken;

        public FacebookAPI(string token)
        {
            accessToken = token;
        }

        public static string GraphUrl
        {
            get { return PhotoSketcher.Properties.Settings.Default.FacebookGraphUrl.TrimEnd('/'); }
        }

        public JSONObject Get(string relativePath)
        {
            return Call(relativePath, HttpVerb.GET, null, null);
        }

        /// <summary>
        /// Posts the arguments and the files (as "source" parts of a multipart form).
        /// </summary>
        public JSONObject Post(string relativePath, Dictionary<string, string> args, string[] files)
        {
            return Call(relativePath, HttpVerb.POST, args, files);
        }

        private JSONObject Call(string relativePath, HttpVerb verb, Dictionary<string, string> args, string[] files)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            if (args != null)
            {
                foreach (KeyValuePair<string, string> arg in args) fields[arg.Key] = arg.Value;
            }
            fields["access_token"] = accessToken;

            string url = GraphUrl + relativePath;
            if (verb != HttpVerb.POST)
            {
                url += (url.Contains("?") ? "&" : "?") + EncodeFields(fields);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = verb.ToString();
            if (verb == HttpVerb.POST)
            {
                string boundary = "----" + Guid.NewGuid().ToString("N");
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                using (Stream body = request.GetRequestStream())
                {
                    WriteMultipart(body, boundary, fields, files ?? new string[0]);
                }
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return JSONObject.CreateFromString(reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new WebException(reader.ReadToEnd(), ex);
                }
            }
        }

        private static string EncodeFields(Dictionary<string, string> fields)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> field in fields)
            {
                pairs.Add(Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value ?? ""));
            }
            return string.Join("&", pairs.ToArray());
        }

        private static void WriteMultipart(Stream body, string boundary, Dictionary<string, string> fields, string[] files)
        {
            foreach (KeyValuePair<string, string> field in fields)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            }
            foreach (string file in files)
            {
                Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"source\"; filename=\"" + Path.GetFileName(file) +
                    "\"\r\nContent-Type: image/jpeg\r\n\r\n");
                byte[] data = File.ReadAllBytes(file);
                body.Write(data, 0, data.Length);
                Write(body, "\r\n");
            }
            Write(body, "--" + boundary + "--\r\n");
        }

        private static void Write(Stream body, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            body.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// An album of the signed-in user; the list shows its name.
    /// </summary>
    public class FacebookAlbum
    {
        public string Id;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The albums of a /me/albums reply (its "data" array of objects with "id" and "name").
    /// </summary>
    public class FacebookAlbums : List<FacebookAlbum>
    {
        public FacebookAlbums(JSONObject albums)
        {
            foreach (JSONObject album in albums.Dictionary["data"].Array)
            {
                Add(new FacebookAlbum { Id = album.Dictionary["id"].String, Name = album.Dictionary["name"].String });
            }
        }
    }
}

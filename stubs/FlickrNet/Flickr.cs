// Stand-in for the FlickrNet library and the Flickr service behind it, which can't be reached
// here. It holds only the members FlickrEx calls. The service is a folder (FLICKR_STANDIN_DIR,
// else flickr-standin in the temp folder): frobs/<frob> is a pending sign-in, which the sign-in
// page - the file the sign-in address names - authorises by holding the user name; tokens/<token>
// holds the user of a token; photos/ holds the uploaded photos.
using System;
using System.IO;

namespace FlickrNet
{
    public enum AuthLevel
    {
        None,
        Read,
        Write,
        Delete
    }

    public class FoundUser
    {
        public string UserName { get; internal set; }
        public string FullName { get; internal set; }
    }

    public class Auth
    {
        public string Token { get; internal set; }
        public AuthLevel Permissions { get; internal set; }
        public FoundUser User { get; internal set; }
    }

    public class FlickrApiException : Exception
    {
        public int Code { get; private set; }

        public FlickrApiException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class Flickr
    {
        private readonly string apiKey;
        private readonly string token;

        public Flickr(string apiKey, string sharedSecret)
            : this(apiKey, sharedSecret, null)
        {
        }

        public Flickr(string apiKey, string sharedSecret, string token)
        {
            this.apiKey = apiKey;
            this.token = token;
        }

        private static string Folder(string name)
        {
            string root = Environment.GetEnvironmentVariable("FLICKR_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "flickr-standin");
            }
            string folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public string AuthGetFrob()
        {
            string frob = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Folder("frobs"), frob), "");
            return frob;
        }

        /// <summary>
        /// The sign-in page of the frob: a file address whose file the user's name authorises.
        /// </summary>
        public string AuthCalcUrl(string frob, AuthLevel authLevel)
        {
            return new Uri(Path.Combine(Folder("frobs"), frob)).AbsoluteUri + "?api_key=" + apiKey + "&perms=" + authLevel.ToString().ToLower();
        }

        public Auth AuthGetToken(string frob)
        {
            string frobFile = Path.Combine(Folder("frobs"), frob);
            string user = File.Exists(frobFile) ? File.ReadAllText(frobFile).Trim() : "";
            if (user.Length == 0)
            {
                throw new FlickrApiException(108, "Invalid frob");
            }
            File.Delete(frobFile);
            string newToken = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Folder("tokens"), newToken), user);
            return MakeAuth(newToken, user);
        }

        public Auth AuthCheckToken(string authToken)
        {
            string tokenFile = Path.Combine(Folder("tokens"), authToken);
            if (!File.Exists(tokenFile))
            {
                throw new FlickrApiException(98, "Invalid auth token");
            }
            return MakeAuth(authToken, File.ReadAllText(tokenFile).Trim());
        }

        /// <summary>
        /// Keeps the photo in photos/ and returns its id; needs a valid token.
        /// </summary>
        public string UploadPicture(string filename)
        {
            AuthCheckToken(token ?? "");
            string id = DateTime.Now.Ticks.ToString();
            File.Copy(filename, Path.Combine(Folder("photos"), id + Path.GetExtension(filename)));
            return id;
        }

        private static Auth MakeAuth(string authToken, string user)
        {
            return new Auth
            {
                Token = authToken,
                Permissions = AuthLevel.Write,
                User = new FoundUser { UserName = user, FullName = user }
            };
        }
    }
}

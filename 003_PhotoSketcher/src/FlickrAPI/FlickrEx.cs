/*
 * Produces an authenticated Flickr client, either by validating a stored token or, when that token
 * is empty or rejected, by running the frob-based sign-in in a login dialog and exchanging the
 * frob for a token. Login is the only way to build a FlickrEx, because the constructor is private.
 * That constructor copies the user's names from the Auth result, so callers get an instance with
 * token, user name and display name already filled in. Logout reuses the same dialog form to show
 * the logout page.
 */
using System;
using FlickrNet;

namespace FlickrAPI
{
    public class FlickrEx : FlickrNet.Flickr
    {
        private const string STR_FLICKRKEY = "YOUR_FLICKR_API_KEY";
        private const string STR_SHAREDSECRET = "YOUR_FLICKR_SHARED_SECRET";

        public FlickrNet.Auth Auth;
        public string FlickrToken = String.Empty;
        public string FlickrUserName = String.Empty;
        public string FlickrFullName = String.Empty;
        private string frob = String.Empty;

        /// <summary>
        /// Needs a non-null auth with a User. An empty full name is replaced by the user name, so
        /// FlickrFullName holds a usable display name whenever the user name is set.
        /// </summary>
        private FlickrEx(string FlickrToken, FlickrNet.Auth auth)
            : base(STR_FLICKRKEY, STR_SHAREDSECRET, FlickrToken)
        {
            this.FlickrToken = FlickrToken;
            this.FlickrUserName = auth.User.UserName;
            this.FlickrFullName = auth.User.FullName;
            if (this.FlickrFullName.Length == 0)
                this.FlickrFullName = this.FlickrUserName;
            this.Auth = auth;
        }

        /// <summary>
        /// The token must not be null, since its Length is read. A token that CheckToken rejects
        /// falls through to the interactive sign-in rather than failing. Null is returned when the
        /// dialog isn't closed with OK or when the token exchange throws.
        /// </summary>
        public static FlickrEx Login(string FlickrToken)
        {
            FlickrNet.Auth auth = null;

            if (FlickrToken.Length > 0)
            {
                auth = CheckToken(FlickrToken);
                if (auth != null)
                    return new FlickrEx(FlickrToken, auth);
            }

            // The frob is requested first, embedded in the sign-in URL, and passed to AuthGetToken
            // only after the dialog closes. That order lets the user approve access before the
            // exchange.
            FlickrNet.Flickr flickr = new Flickr(STR_FLICKRKEY, STR_SHAREDSECRET);
            string frob = flickr.AuthGetFrob();
            string flickrurl = flickr.AuthCalcUrl(frob, AuthLevel.Write);

            FlickrLoginForm frmFlickr = new FlickrLoginForm(flickrurl);
            System.Windows.Forms.DialogResult dlgResult = frmFlickr.ShowDialog();

            if (dlgResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // We can now use the new frob to get the Auth token
                   auth = flickr.AuthGetToken(frob);

                    FlickrToken = auth.Token;
                    FlickrEx.FirstTime = false;
                    return new FlickrEx(FlickrToken, auth);
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Logout from Flickr
        /// </summary>
        /// <returns>true if the logged out was true, else false if user cancelled the dialog</returns>
        public static bool Logout()
        {
            FlickrLoginForm frmFlickr = new FlickrLoginForm("http://www.flickr.com/logout.gne?");
            System.Windows.Forms.DialogResult dlgResult = frmFlickr.ShowDialog();

            // Only an Abort result counts as logged out; OK, Cancel or any other result returns
            // false.
            return (dlgResult == System.Windows.Forms.DialogResult.Abort);
        }

        /// <summary>
        /// Check if the token is valid
        /// </summary>
        private static Auth CheckToken(string FlickrToken)
        {
            if (FlickrToken != String.Empty)
            {
                
                // Any Flickr API error other than the one checked below is rethrown out of Login.
                // An empty token returns null without a network call.
                try
                {
                    Flickr flickr = new Flickr(STR_FLICKRKEY, STR_SHAREDSECRET);
                    Auth auth = flickr.AuthCheckToken(FlickrToken);
                    return auth;
                }
                catch(FlickrNet.FlickrApiException fe)
                {
                    if (fe.Code == 98) //98 = Invalid Token 
                        return null;
                    else
                        throw;
                }
            }
            else
                return null;
        }

        private static bool FirstTime = true;
    }
}

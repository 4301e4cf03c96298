using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Facebook
{
    /// <summary>
    /// Signs in or out at the Graph address. There is no web browser here: LogIn asks for the user
    /// name and posts it to /login, which answers the access token, and the dialog closes with OK;
    /// Logout posts the token to /logout and the dialog closes with Abort. Cancel leaves everything
    /// as it was.
    /// </summary>
    public class FacebookLoginLogout : Form
    {
        public string access_token = "";
        public string Username = "";

        private readonly TextBox userName = new TextBox();
        private readonly Button action = new Button();
        private string tokenToEnd;

        public FacebookLoginLogout()
        {
            Text = "Facebook";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 90);
            Controls.Add(new Label { Text = "User name:", Location = new Point(12, 15), Size = new Size(80, 20) });
            userName.Location = new Point(95, 12);
            userName.Size = new Size(213, 20);
            action.Location = new Point(152, 56);
            action.Click += Action_Click;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 56) };
            Controls.Add(userName);
            Controls.Add(action);
            Controls.Add(cancel);
            AcceptButton = action;
            CancelButton = cancel;
        }

        public void LogIn(string username)
        {
            userName.Text = username;
            action.Text = "Sign in";
            tokenToEnd = null;
        }

        public void Logout(string token)
        {
            userName.Enabled = false;
            action.Text = "Sign out";
            tokenToEnd = token;
        }

        private void Action_Click(object sender, EventArgs e)
        {
            try
            {
                if (tokenToEnd != null)
                {
                    new FacebookAPI(tokenToEnd).Post("/logout", null, null);
                    DialogResult = DialogResult.Abort;
                    return;
                }
                if (userName.Text.Trim().Length == 0)
                {
                    return;
                }
                Dictionary<string, string> args = new Dictionary<string, string>();
                args["username"] = userName.Text.Trim();
                JSONObject reply = new FacebookAPI("").Post("/login", args, null);
                access_token = reply.Dictionary["access_token"].String;
                Username = reply.Dictionary["name"].String;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }
    }

    /// <summary>
    /// Lets the user pick the album the photo goes to.
    /// </summary>
    public class FacebookAlbumSelect : Form
    {
        public ListBox ListBox = new ListBox();

        public FacebookAlbumSelect()
        {
            Text = "Facebook";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 200);
            ListBox.Bounds = new Rectangle(12, 12, 296, 140);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 164) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 164) };
            Controls.Add(ListBox);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>
    /// Shown while the photo goes up to Facebook.
    /// </summary>
    public class FacebookProgressBar : PhotoSketcher.UploadProgressBar
    {
        public FacebookProgressBar() : base("Facebook")
        {
        }
    }
}

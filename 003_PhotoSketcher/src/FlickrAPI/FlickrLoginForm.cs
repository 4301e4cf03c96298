using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FlickrAPI
{
    /// <summary>
    /// Signs in or out at the address given. There is no web browser here: for a sign-in address
    /// the user's name is given to the page the address names, and OK means signed in; for the
    /// sign-out address, Sign out closes with Abort. Cancel leaves everything as it was.
    /// </summary>
    public class FlickrLoginForm : Form
    {
        private readonly string url;
        private readonly TextBox userName = new TextBox();

        public FlickrLoginForm(string url)
        {
            this.url = url;
            bool logout = url.Contains("logout");
            Text = "Flickr";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 90);

            Button action = new Button { Text = logout ? "Sign out" : "Sign in", Location = new Point(152, 56) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 56) };
            if (logout)
            {
                action.DialogResult = DialogResult.Abort;
                Controls.Add(new Label { Text = "Sign out of Flickr?", Location = new Point(12, 12), Size = new Size(296, 20) });
            }
            else
            {
                Controls.Add(new Label { Text = "User name:", Location = new Point(12, 15), Size = new Size(80, 20) });
                userName.Location = new Point(95, 12);
                userName.Size = new Size(213, 20);
                Controls.Add(userName);
                action.Click += SignIn_Click;
            }
            Controls.Add(action);
            Controls.Add(cancel);
            AcceptButton = action;
            CancelButton = cancel;
        }

        private void SignIn_Click(object sender, EventArgs e)
        {
            if (userName.Text.Trim().Length == 0)
            {
                return;
            }
            try
            {
                File.WriteAllText(new Uri(url).LocalPath, userName.Text.Trim());
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }
    }

    /// <summary>
    /// Shown while the photo goes up to Flickr.
    /// </summary>
    public class FlickrProgressBar : PhotoSketcher.UploadProgressBar
    {
        public FlickrProgressBar() : base("Flickr")
        {
        }
    }
}

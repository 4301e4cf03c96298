/*
 * Drives PhotoSketcher's sharing features end to end against local services: a Python graph server
 * for Facebook, the folder named by FLICKR_STANDIN_DIR for Flickr, and a separate PhotoSketcher
 * process for mail. Each test then checks the saved settings, the labels and the files these
 * services write. Handlers that open modal dialogs are queued with Ui.Post, and the test then
 * finds each dialog with Ui.Open and clicks its buttons, because Ui.Run would wait until the modal
 * window closed. Settings.Default is shared across tests, so tokens are cleared or checked through
 * it. The last test exercises the JSON parser on its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Facebook;
using FlickrAPI;
using Xunit;
using Settings = PhotoSketcher.Properties.Settings;

namespace Tests.PhotoSketcher
{
    public class SharingTests
    {
        private static void SignIn(Form dialog, string user)
        {
            // Fills the dialog's first text box with the user name and then presses "Sign in",
            // both on the UI thread.
            Ui.Run(() => dialog.Controls.OfType<TextBox>().First().Text = user);
            Ui.Click(dialog, "Sign in");
        }

        private static void WaitClosed<T>() where T : Form
        {
            // Polls until no form of type T is open.
            Ui.Waiting(() => Ui.Run(() => !Application.OpenForms.OfType<T>().Any()));
        }

        [Fact]
        public void FacebookSignsInUploadsToTheChosenAlbumAndSignsOut()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Binding to port 0 lets the system pick a free port; the listener is then stopped so
            // the graph server can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(PenStandIn.RepoDirectory, "stubs/facebook/graph.py") +
                "\" --port " + port + " --dir \"" + folder + "\"") { UseShellExecute = false, RedirectStandardError = true };
            using (Process graph = Process.Start(info))
            using (Sketcher sketcher = new Sketcher())
            {
                try
                {
                    // Reading one stderr line blocks until the server reports that it is
                    // listening, so no request is sent before it is ready.
                    Assert.Contains("listening", graph.StandardError.ReadLine());
                    Settings.Default.FacebookGraphUrl = "http://127.0.0.1:" + port + "/";
                    // One stroke is added so there is a picture to upload.
                    Ui.Run(() => global::PhotoSketcher.Common.AddNewStroke(Sketcher.Line(50, 150, 350, 150)));

                    // Posted, not run, because the click opens the sign-in dialog modally and
                    // would block Ui.Run until that dialog closed.
                    Ui.Post(() => sketcher.Call("btnUploadToFacebook_Click", null, EventArgs.Empty));
                    SignIn(Ui.Open<FacebookLoginLogout>(), "ann");
                    // After sign-in as "ann", the album dialog lists the server's albums; choosing
                    // index 1, "Sketches", must store the upload as ann-sketches/1.jpg in the
                    // folder.
                    FacebookAlbumSelect albums = Ui.Open<FacebookAlbumSelect>();
                    Assert.Equal(new[] { "Photos", "Sketches" }, Ui.Run(() => albums.ListBox.Items.Cast<object>().Select(a => a.ToString()).ToArray()));
                    Ui.Run(() => albums.ListBox.SelectedIndex = 1);
                    Ui.Click(albums, "OK");
                    Ui.Waiting(() => File.Exists(Path.Combine(folder, "ann-sketches", "1.jpg")));
                    // The sign-out label turning visible marks the end of the upload, and only
                    // then are the user name setting and the user label checked.
                    Ui.Waiting(() => Ui.Run(() => sketcher.Field<Label>("lblFacebookSignOut").Visible));
                    Assert.Equal("ann", Settings.Default.FacebookUsername);
                    Assert.Equal("ann", Ui.Run(() => sketcher.Field<Label>("lblFacebookUser").Text));

                    // Signing out through the same dialog must clear the saved token and hide the
                    // user label.
                    Ui.Post(() => sketcher.Call("lblFacebookSignOut_Click", null, EventArgs.Empty));
                    Ui.Click(Ui.Open<FacebookLoginLogout>(), "Sign out");
                    WaitClosed<FacebookLoginLogout>();
                    Assert.Equal("", Settings.Default.FacebookToken);
                    Assert.False(Ui.Run(() => sketcher.Field<Label>("lblFacebookUser").Visible));
                }
                finally
                {
                    // The graph server is killed even when an assert fails.
                    graph.Kill();
                }
            }
        }

        [Fact]
        public void FlickrSignsInUploadsReusesTheTokenAndSignsOut()
        {
            string service = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Each run gets its own Flickr folder, and the token is cleared so that the first
            // upload has to sign in.
            Environment.SetEnvironmentVariable("FLICKR_STANDIN_DIR", service);
            Settings.Default.FlickrToken = "";
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Post(() => sketcher.Call("btnUploadToFlickr_Click", null, EventArgs.Empty));
                SignIn(Ui.Open<FlickrLoginForm>(), "bob");
                // The photos folder may not exist yet, so its presence is checked before its files
                // are counted.
                Ui.Waiting(() => Directory.Exists(Path.Combine(service, "photos")) && Directory.GetFiles(Path.Combine(service, "photos")).Length == 1);
                Ui.Waiting(() => Ui.Run(() => sketcher.Field<Label>("lblFlickrUser").Visible));
                Assert.Equal("bob", Settings.Default.FlickrUsername);
                // The token is kept so the test can show that the second upload leaves it
                // unchanged.
                string token = Settings.Default.FlickrToken;

                // The saved token is checked and used again, with no sign-in.
                Ui.Post(() => sketcher.Call("btnUploadToFlickr_Click", null, EventArgs.Empty));
                Ui.Waiting(() => Directory.GetFiles(Path.Combine(service, "photos")).Length == 2);
                Assert.Equal(token, Settings.Default.FlickrToken);

                Ui.Post(() => sketcher.Call("FlickrSignOut_Click", null, EventArgs.Empty));
                Ui.Click(Ui.Open<FlickrLoginForm>(), "Sign out");
                WaitClosed<FlickrLoginForm>();
                Assert.Equal("", Settings.Default.FlickrToken);
                Assert.False(Ui.Run(() => sketcher.Field<Label>("lblFlickrUser").Visible));
            }
        }

        [Fact]
        public void AnInvalidFlickrTokenLeadsToANewSignInAndACancelledOneToNothing()
        {
            Environment.SetEnvironmentVariable("FLICKR_STANDIN_DIR", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // An unknown token makes Login show the sign-in form; after Cancel, the form must
            // close.
            Ui.Post(() => FlickrEx.Login("no-such-token"));
            FlickrLoginForm login = Ui.Open<FlickrLoginForm>();
            Ui.Click(login, "Cancel");
            WaitClosed<FlickrLoginForm>();

            FlickrEx signedIn = null;
            // An empty token also leads to sign-in. The result is assigned on the UI thread, so
            // the test polls until it is set.
            Ui.Post(() => signedIn = FlickrEx.Login(""));
            SignIn(Ui.Open<FlickrLoginForm>(), "cy");
            Ui.Waiting(() => signedIn != null);
            Assert.Equal("cy", signedIn.FlickrFullName);
        }

        [Fact]
        public void SendToMailHandsThePhotoToMapiSendAndCtrlAddsV()
        {
            System.Drawing.Point button;
            string photo;
            using (Sketcher sketcher = new Sketcher())
            {
                photo = sketcher.Photo;
                // The button's centre is measured in screen coordinates in this process's Sketcher
                // and then used to click the same spot in the separate program's window.
                button = Ui.Run(() =>
                {
                    Control mail = sketcher.Field<Control>("btnSendToMail");
                    return mail.PointToScreen(new System.Drawing.Point(mail.Width / 2, mail.Height / 2));
                });
            }
            // MapiSend.Exe is looked for beside the program, so the program runs on its own here.
            string outbox = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The working directory is the folder of the PhotoSketcher assembly, so the relative
            // "PhotoSketcher.exe" resolves there; the photo path is passed as the program's
            // argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "PhotoSketcher.exe \"" + photo + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(typeof(global::PhotoSketcher.MainForm).Assembly.Location),
                UseShellExecute = false
            };
            // MAPISEND_OUTBOX names the folder the test reads the .eml files from, and
            // PEGASUS_HID_ROOT is pointed at the same new folder.
            info.EnvironmentVariables["MAPISEND_OUTBOX"] = outbox;
            info.EnvironmentVariables["PEGASUS_HID_ROOT"] = outbox;
            using (Process program = Process.Start(info))
            {
                try
                {
                    // The five-second pause gives the program time to show its window before
                    // xdotool moves the pointer and clicks.
                    System.Threading.Thread.Sleep(5000);
                    Ui.XDoTool("mousemove " + button.X + " " + button.Y);
                    Ui.XDoTool("click 1");
                    // A plain click must produce exactly one message; the outbox is created by the
                    // other process, so its existence is checked first.
                    Ui.Waiting(() => Directory.Exists(outbox) && Directory.GetFiles(outbox, "*.eml").Length == 1);
                    // Ctrl is held down through the click, which must add a second message.
                    Ui.XDoTool("keydown ctrl click 1 keyup ctrl");
                    Ui.Waiting(() => Directory.GetFiles(outbox, "*.eml").Length == 2);
                }
                finally
                {
                    // The program is killed even if a wait times out.
                    program.Kill();
                }
            }
            // Files are sorted by name, which the test takes as send order: messages[0] comes from
            // the plain click with X-Show-Before-Sending no, and messages[1] from the ctrl-click
            // with yes.
            string[] messages = Directory.GetFiles(outbox, "*.eml").OrderBy(f => f).Select(File.ReadAllText).ToArray();
            Assert.Contains("Subject: Emailing: Photo Sketcher Picture", messages[0]);
            Assert.Contains("filename=\"photo.jpg\"", messages[0]);
            Assert.Contains("X-Show-Before-Sending: no", messages[0]);
            Assert.Contains("X-Show-Before-Sending: yes", messages[1]);
        }

        [Fact]
        public void JsonObjectsArraysStringsAndNumbersParseAndBrokenTextIsRefused()
        {
            JSONObject json = JSONObject.CreateFromString(" {\"data\": [ {\"id\": \"1\", \"name\": \"A \\\"b\\\" \\u00e9\\n\"}, 2.5e3, true, null ], \"empty\": {} } ");
            Assert.True(json.IsDictionary);
            JSONObject[] data = json.Dictionary["data"].Array;
            Assert.Equal(4, data.Length);
            Assert.Equal("A \"b\" \u00e9\n", data[0].Dictionary["name"].String);
            // Numbers and null are kept as their text, so 2.5e3 stays "2.5e3" rather than becoming
            // 2500.
            Assert.Equal("2.5e3", data[1].String);
            Assert.Equal("null", data[3].String);
            Assert.Empty(json.Dictionary["empty"].Dictionary);

            // Each broken input must throw FormatException: an unclosed object, a bare word inside
            // an array, an unterminated string, and text after a complete value.
            Assert.Throws<FormatException>(() => JSONObject.CreateFromString("{\"a\": 1"));
            Assert.Throws<FormatException>(() => JSONObject.CreateFromString("[1, two]"));
            Assert.Throws<FormatException>(() => JSONObject.CreateFromString("\"open"));
            Assert.Throws<FormatException>(() => JSONObject.CreateFromString("{} x"));
        }
    }
}

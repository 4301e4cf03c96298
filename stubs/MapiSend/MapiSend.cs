// Stand-in for MapiSend.exe, the mail sender that PhotoSketcher starts beside itself, which hands
// a message to the system's mail program on Windows. Here it writes the message as an .eml file
// into an outbox folder: MAPISEND_OUTBOX, else mapisend-outbox in the temp folder.
// Arguments: T:"subject" B:"body" A:"attachment" and V (show the message before sending).
using System;
using System.IO;
using System.Text;

static class MapiSend
{
    static int Main(string[] args)
    {
        string subject = "", body = "", attachment = null;
        bool show = false;
        foreach (string arg in args)
        {
            if (arg.StartsWith("T:")) subject = arg.Substring(2);
            else if (arg.StartsWith("B:")) body = arg.Substring(2);
            else if (arg.StartsWith("A:")) attachment = arg.Substring(2);
            else if (arg == "V") show = true;
        }

        string outbox = Environment.GetEnvironmentVariable("MAPISEND_OUTBOX");
        if (string.IsNullOrEmpty(outbox)) outbox = Path.Combine(Path.GetTempPath(), "mapisend-outbox");
        Directory.CreateDirectory(outbox);

        string boundary = "----" + Guid.NewGuid().ToString("N");
        StringBuilder message = new StringBuilder();
        message.Append("Subject: " + subject + "\r\n");
        message.Append("X-Show-Before-Sending: " + (show ? "yes" : "no") + "\r\n");
        message.Append("MIME-Version: 1.0\r\n");
        message.Append("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n");
        message.Append("--" + boundary + "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + body + "\r\n");
        if (attachment != null)
        {
            message.Append("--" + boundary + "\r\nContent-Type: image/jpeg; name=\"" + Path.GetFileName(attachment) + "\"\r\n");
            message.Append("Content-Disposition: attachment; filename=\"" + Path.GetFileName(attachment) + "\"\r\n");
            message.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            message.Append(Convert.ToBase64String(File.ReadAllBytes(attachment), Base64FormattingOptions.InsertLineBreaks) + "\r\n");
        }
        message.Append("--" + boundary + "--\r\n");

        string file = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
        File.WriteAllText(file, message.ToString());
        Console.WriteLine("MapiSend: message written to " + file);
        return 0;
    }
}

using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Pegasus.Components;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One UI thread with a message loop for the whole run: the pen library makes its message
    /// form on the thread that first enables a pen, so every pen is made here.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Exceptions that reached the UI thread's message loop.
        /// </summary>
        public static readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();

        private static readonly Form host = Start();

        private static Form Start()
        {
            Form form = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                Application.ThreadException += (s, e) => Errors.Enqueue(e.Exception);
                form = new Form();
                IntPtr handle = form.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return form;
        }

        public static int ThreadId
        {
            get { return Run(() => Thread.CurrentThread.ManagedThreadId); }
        }

        public static T Run<T>(Func<T> func)
        {
            return (T)host.Invoke(func);
        }

        public static void Run(Action action)
        {
            host.Invoke(action);
        }

        /// <summary>
        /// Queues action on the UI thread without waiting, for what opens a modal window.
        /// </summary>
        public static void Post(Action action)
        {
            host.BeginInvoke(action);
        }

        /// <summary>
        /// Waits for an open form of type T.
        /// </summary>
        public static T Open<T>(Func<T, bool> which = null) where T : Form
        {
            T form = null;
            Waiting(() => (form = Run(() => Application.OpenForms.OfType<T>().FirstOrDefault(which ?? (f => true)))) != null);
            return form;
        }

        /// <summary>
        /// Closes the modal windows a test left open, on the UI thread.
        /// </summary>
        public static void CloseModalForms()
        {
            Run(() =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()) open.Close();
            });
        }

        /// <summary>
        /// Sends mouse and key input to the X screen.
        /// </summary>
        public static void XDoTool(string arguments)
        {
            using (Process tool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
            {
                tool.WaitForExit();
            }
        }

        /// <summary>
        /// Compiles a small C# program to the .exe path given.
        /// </summary>
        public static void CompileProgram(string exe, string source)
        {
            CompilerParameters parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe };
            Assert.Empty(CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(parameters, source).Errors);
        }

        /// <summary>
        /// Clicks the button of form whose text is given, on the UI thread.
        /// </summary>
        public static void Click(Form form, string text)
        {
            Run(() => form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick());
        }

        /// <summary>
        /// Waits until condition holds, failing after the time given.
        /// </summary>
        public static void Waiting(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out; UI errors: " + string.Join("; ", Errors));
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// Runs stubs/pen in a folder of its own and points the pen library at it.
    /// </summary>
    public sealed class PenStandIn : IDisposable
    {
        private readonly Process process;
        private readonly string root;
        public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

        public static string RepoDirectory
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(PenStandIn).Assembly.Location);
                while (!File.Exists(Path.Combine(dir, "stubs/pen/pen.py")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        public PenStandIn(string vid = "0E20", string pid = "0101")
        {
            root = Path.Combine(Path.GetTempPath(), "pen-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PEGASUS_HID_ROOT", root);
            ProcessStartInfo info = new ProcessStartInfo("python3",
                "-u \"" + Path.Combine(RepoDirectory, "stubs/pen/pen.py") + "\" " + root + " " + vid + " " + pid);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardError = true;
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Lines.Add(e.Data); };
            process.BeginErrorReadLine();
            Expect("plugged");
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits for the next printed line that contains text, passing over the others.
        /// </summary>
        public string Expect(string text)
        {
            string line;
            while (Lines.TryTake(out line, 15000))
            {
                if (line.Contains(text)) return line;
            }
            throw new Exception("the pen stand-in never printed " + text);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            Directory.Delete(root, true);
        }
    }

    /// <summary>
    /// A pen made as the programs make it: on the UI thread, in a form's container, then enabled.
    /// </summary>
    public sealed class PenOnForm : IDisposable
    {
        public readonly Container Components = new Container();
        public PegasusPen Pen;

        public PenOnForm(Action<PegasusPen> subscribe = null)
        {
            Ui.Run(() =>
            {
                Pen = new PegasusPen(Components);
                Pen.InitialComPort = -1;
                if (subscribe != null) subscribe(Pen);
                Pen.Enabled = true;
            });
        }

        public void Dispose()
        {
            Ui.Run(() => Components.Dispose());
        }
    }
}

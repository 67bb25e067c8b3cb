using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelriZa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HammerHeadV3XCustomerFWU.Tests
{
    /// <summary>
    /// Runs the program's windows on an STA thread of their own and lets a test read and drive
    /// them; sets the stand-in device's state.
    /// </summary>
    sealed class Ui : IDisposable
    {
        public static readonly string StatePath = Path.Combine(Path.GetTempPath(), "fwu-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".state");
        public static readonly string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
        readonly Thread thread;

        static Ui()
        {
            Environment.SetEnvironmentVariable("FWU_DEVICE_STATE", StatePath);
        }

        public Ui(ThreadStart run)
        {
            thread = new Thread(run);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Starts the pages as Program.Main does, after Info has been read.</summary>
        public static Ui StartApp()
        {
            Common.Info = new Info();
            return new Ui(() => Application.Run(new appContextDevice(new string[0])));
        }

        /// <summary>The stand-in device: the given key=value lines over a plugged-in, connected unit.</summary>
        public static void Device(params string[] lines)
        {
            string all = "present=1\nmode=dongle\ndongle=1.2.0\nleft=1.3.0\nright=1.3.0\ncase=1.1.0\nearbuds=3\nflash_ms=5\nbt=1\nbton=1\nble=1\n" + string.Join("\n", lines) + "\n";
            File.WriteAllText(StatePath + ".new", all);
            File.Copy(StatePath + ".new", StatePath, true);
        }

        public static string State(string key)
        {
            return File.ReadAllLines(StatePath).Last(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }

        public static T WaitFor<T>(Func<T> probe, int timeoutMs = 60000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                T value = default(T);
                try { value = probe(); } catch (Exception) { }
                if (value != null && !value.Equals(default(T))) return value;
                if (DateTime.Now > end) throw new TimeoutException("Waited in vain for " + probe.Method.Name);
                Thread.Sleep(50);
            }
        }

        public static T Open<T>() where T : Form
        {
            return WaitFor(() => Application.OpenForms.Cast<Form>().ToArray().OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible));
        }

        /// <summary>Runs on the form's thread, after what it has queued so far.</summary>
        public static R On<R>(Control c, Func<R> f)
        {
            return (R)c.Invoke(f);
        }

        public static void On(Control c, Action a)
        {
            c.Invoke(a);
        }

        public static T Get<T>(Control form, string name) where T : Control
        {
            return On(form, () => (T)form.Controls.Find(name, true)[0]);
        }

        public static string Text(Control form, string name)
        {
            return On(form, () => form.Controls.Find(name, true)[0].Text);
        }

        public static void Click(Control form, string name)
        {
            On(form, () => ((Button)form.Controls.Find(name, true)[0]).PerformClick());
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static object Field(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>Answers the message box that is open now with the button of that text.</summary>
        public static void Answer(string button)
        {
            Form box = WaitFor(() => Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox") && f.Visible));
            On(box, () => box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick());
        }

        public bool Ended(int timeoutMs = 20000)
        {
            return thread.Join(timeoutMs);
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                try { f.Invoke(new Action(f.Close)); } catch (Exception) { }
            }
            thread.Join(20000);
        }
    }
}

using System;
using System.Collections.Concurrent;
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
    /// Runs the program's windows and lets a test read and drive them; sets the stand-in device's
    /// state. Every run goes to one STA thread, one run after another, as Mono's Windows Forms
    /// posts the BackgroundWorker events of a process to the thread that first made a control.
    /// </summary>
    sealed class Ui : IDisposable
    {
        public static readonly string StatePath = Path.Combine(Path.GetTempPath(), "fwu-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".state");
        public static readonly string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
        static readonly BlockingCollection<Action> runs = new BlockingCollection<Action>();
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        static Ui()
        {
            Environment.SetEnvironmentVariable("FWU_DEVICE_STATE", StatePath);
            Thread thread = new Thread(() => { foreach (Action run in runs.GetConsumingEnumerable()) { run(); } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public Ui(Action run)
        {
            runs.Add(() =>
            {
                try { run(); } catch (Exception) { }
                ended.Set();
            });
        }

        /// <summary>Runs f on the UI thread and waits for its result.</summary>
        public static T Run<T>(Func<T> f)
        {
            T result = default(T);
            using (Ui ui = new Ui(() => { result = f(); }))
            {
                Assert.True(ui.Ended());
            }
            return result;
        }

        /// <summary>Starts the pages as Program.Main does, after Info has been read.</summary>
        public static Ui StartApp()
        {
            Unpacked();
            return new Ui(() => Application.Run(new appContextDevice(new string[0])));
        }

        /// <summary>
        /// Common.Info as Program.Main makes it, its images unpacked: one unpack at a time, as in
        /// the program, since a second one would meet the first one's open files.
        /// </summary>
        public static Info Unpacked()
        {
            if (Common.Info == null || Common.Info.product_name == "" || !File.Exists(Common.Info.dongle_temp_fw_path))
            {
                DeleteImages();
                Common.Info = new Info();
            }
            UnpackEnded();
            return Common.Info;
        }

        /// <summary>Deletes the unpacked images, so that UnpackEnded waits for the next unpack.</summary>
        public static void DeleteImages()
        {
            foreach (string image in Directory.GetFiles(Path.Combine(ExeDir, "FW")))
            {
                File.Delete(image);
            }
        }

        /// <summary>
        /// Waits until Common.Info's unpack thread has closed the case image, the last it writes;
        /// the image must have been deleted before that thread started.
        /// </summary>
        public static void UnpackEnded()
        {
            WaitFor(() => { using (FileStream image = new FileStream(Common.Info.chargingcase_temp_fw_path, FileMode.Open, FileAccess.Read, FileShare.None)) { return image.Length == 16; } });
        }

        public static int Logged(string text)
        {
            if (!File.Exists(Path.Combine(ExeDir, "FWUpdater.log")))
            {
                return 0;
            }
            using (StreamReader log = new StreamReader(new FileStream(Path.Combine(ExeDir, "FWUpdater.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return log.ReadToEnd().Split('\n').Count(l => l.Contains(text));
            }
        }

        /// <summary>Unplugs the unit and waits until the window has been told.</summary>
        public static void Unplug()
        {
            int removals = Logged("Connection:False");
            Device("present=0");
            WaitFor(() => Logged("Connection:False") > removals);
        }

        /// <summary>The stand-in device: the given key=value lines over a plugged-in, connected unit.</summary>
        public static void Device(params string[] lines)
        {
            string all = "present=1\nmode=dongle\ndongle=1.2.0\nleft=1.3.0\nright=1.3.0\ncase=1.1.0\nearbuds=3\nflash_ms=5\nbt=1\nbton=1\nble=1\n" + string.Join("\n", lines) + "\n";
            // Renamed into place, so the stand-ins never read half a file.
            File.WriteAllText(StatePath + ".new", all);
            if (File.Exists(StatePath))
            {
                File.Replace(StatePath + ".new", StatePath, null);
            }
            else
            {
                File.Move(StatePath + ".new", StatePath);
            }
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

        /// <summary>
        /// The shown form of that type, once Invoke from here goes to its thread and what that
        /// thread had queued, its Load among it, has run.
        /// </summary>
        public static T Open<T>() where T : Form
        {
            T form = WaitFor(() => Application.OpenForms.Cast<Form>().ToArray().OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible && f.InvokeRequired));
            On(form, () => { });
            return form;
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

        /// <summary>Raises a control's event as Windows Forms does, through its On... method.</summary>
        public static void Raise(Control c, string onEvent, EventArgs e)
        {
            On(c, () => { typeof(Control).GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e }); });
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
            return ended.Wait(timeoutMs);
        }

        /// <summary>
        /// Unplugs the unit and lets Form_Main's workers run out before it closes, so that none of
        /// them reaches the next test's device.
        /// </summary>
        public void Dispose()
        {
            Device("present=0");
            foreach (Form_Main f in Application.OpenForms.Cast<Form>().ToArray().OfType<Form_Main>())
            {
                SetField(f, "is_checking_earbuds_connection", false);
                FieldInfo[] workers = typeof(Form_Main).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(w => w.FieldType == typeof(System.ComponentModel.BackgroundWorker)).ToArray();
                try { WaitFor(() => On(f, () => !workers.Any(w => ((System.ComponentModel.BackgroundWorker)w.GetValue(f)).IsBusy)), 40000); } catch (Exception) { }
            }
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                try { f.Invoke(new Action(f.Close)); } catch (Exception) { }
            }
            ended.Wait(20000);
        }
    }
}

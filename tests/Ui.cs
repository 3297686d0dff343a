using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ShopAtHand.Tests
{
    /// <summary>
    /// Runs every test on one thread with a message loop, as the program runs, and answers the
    /// program's message boxes, which would otherwise wait for ever.
    /// </summary>
    static class Ui
    {
        public static readonly string Dir = Support.apppath();
        // Game is left alone until the window opens, as in the program.
        public const string TrialFile = @"\windows\shpwah.dll";
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.Yes;
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();
                answerer.Interval = 20;
                answerer.Tick += delegate { AnswerMessageBoxes(); };
                answerer.Enabled = true;
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action test)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(delegate
            {
                try { test(); }
                catch (Exception e)
                {
                    error = e;
                    // Windows a failed test left open would stand in the way of the next tests.
                    Application.OpenForms.Cast<Form>().ToList().ForEach(Stop);
                }
                finally { done.Set(); }
            });
            if (!done.Wait(60000))
                throw new TimeoutException("The test waited a minute for the window.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error is TargetInvocationException ? error.InnerException : error).Throw();
        }

        static void AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                if (box.GetType().Name == "MessageBoxForm" && box.Visible && box.DialogResult == DialogResult.None)
                {
                    Messages.Add(Get<string>(box, "msgbox_text"));
                    box.DialogResult = Answer;
                }
        }

        /// <summary>Runs act on the first shown form of type T, from the message loop.</summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The main window counts as shown once its trial message has been answered and
                // closed, which ends its Load.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null || form is Form1 && (Messages.Count == 0 || Application.OpenForms.Count > 1))
                    return;
                timer.Dispose();
                act(form);
            };
            timer.Enabled = true;
        }

        /// <summary>No lists, no trial file and every setting on: the state of a first start.</summary>
        public static void Reset()
        {
            Messages.Clear();
            File.Delete(Dir + "SList");
            File.Delete(Dir + "PList");
            File.Delete(TrialFile);
            // Six records of the settings file, each a used mark and the value 1.
            File.WriteAllBytes(Dir + "settings", Enumerable.Repeat(new byte[] { 1, 1, 0, 0, 0 }, 6).SelectMany(r => r).ToArray());
        }

        /// <summary>Opens the main window as Main does and waits for its first timer tick.</summary>
        public static Form1 Start()
        {
            Messages.Clear();
            Answer = DialogResult.Yes;
            Form1 form = new Form1();
            form.Show();
            Pump(300);
            return form;
        }

        public static Form1 Fresh()
        {
            Reset();
            return Start();
        }

        public static void Stop(Form form)
        {
            // Game keeps one corner picture for every start of the window.
            form.Controls.OfType<PPCForm>().ToList().ForEach(form.Controls.Remove);
            form.Dispose();
        }

        public static void Pump(int milliseconds)
        {
            int end = Environment.TickCount + milliseconds;
            while (Environment.TickCount < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field != null)
                    return (T)field.GetValue(target is Type ? null : target);
            }
            throw new MissingFieldException(name);
        }

        public static void Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            type.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Types into the entry box one key at a time: the key down, character and key up
        /// messages that the keyboard sends, "\r" for Enter.
        /// </summary>
        public static void Type(Form1 form, string keys)
        {
            TextBox box = Get<TextBox>(form, "NewText");
            box.Focus();
            foreach (char key in keys)
            {
                IntPtr code = (IntPtr)(key == '\r' ? Keys.Enter : key == ' ' ? Keys.Space : (Keys)char.ToUpper(key));
                Call(box, "WndProc", Message.Create(box.Handle, 0x100, code, IntPtr.Zero));
                Call(box, "WndProc", Message.Create(box.Handle, 0x102, (IntPtr)key, IntPtr.Zero));
                Call(box, "WndProc", Message.Create(box.Handle, 0x101, code, IntPtr.Zero));
            }
        }

        public static void Click(Form1 form, string name)
        {
            object control = Get<object>(form, name);
            if (control is Button)
                ((Button)control).PerformClick();
            else
                ((MenuItem)control).PerformClick();
        }

        public static void Mouse(ShopList list, string what, int x, int y)
        {
            Call(list, "OnMouse" + what, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public static void Tap(ShopList list, int x, int y)
        {
            Mouse(list, "Down", x, y);
            Mouse(list, "Up", x, y);
        }

        /// <summary>
        /// Holds the stylus on a list past the half second that opens its menu, then closes the
        /// menu; answers whether it opened.
        /// </summary>
        public static bool Hold(Form1 form, ShopList list, string menuName, int x, int y)
        {
            ContextMenu menu = Get<ContextMenu>(form, menuName);
            bool shown = false;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += delegate { closer.Dispose(); Call(menu, "Hide"); };
            EventHandler popup = delegate { shown = true; closer.Enabled = true; };
            menu.Popup += popup;
            Mouse(list, "Down", x, y);
            Pump(700);
            Mouse(list, "Up", x, y);
            menu.Popup -= popup;
            return shown;
        }

        /// <summary>Presses the stylus on a list and lifts it a tenth of a second later.</summary>
        public static void Press(ShopList list, int x, int y)
        {
            System.Windows.Forms.Timer lift = new System.Windows.Forms.Timer();
            lift.Interval = 100;
            lift.Tick += delegate { lift.Dispose(); Mouse(list, "Up", x, y); };
            lift.Enabled = true;
            Mouse(list, "Down", x, y);
            Pump(150);
        }

        public static string[] Items(ShopList list)
        {
            return list.sItems.Take(list.RecordCount).Select(i => i.ItemName).ToArray();
        }

        /// <summary>A trial file as the program writes it: the date, then the key.</summary>
        public static void WriteTrial(DateTime date, string key)
        {
            using (BinaryWriter file = new BinaryWriter(new FileStream(TrialFile, FileMode.Create)))
            {
                file.Write(date.Date.ToString().PadRight(30, ' '));
                file.Write(key.PadRight(20, ' '));
                file.Write((short)1);
            }
        }

        /// <summary>A list file opened with the fields ShopList gives it: a name and a status.</summary>
        public static RecordFile OpenList(string path, FileMode mode)
        {
            RecordFile list = new RecordFile();
            list.AddStringField(25);
            list.AddIntegerField();
            Xunit.Assert.Equal(1, list.OpenDatabase(path, mode));
            return list;
        }

        /// <summary>A list file of count unticked items, "Item 00" and on.</summary>
        public static void WriteList(string name, int count)
        {
            RecordFile list = OpenList(Dir + name, FileMode.Create);
            for (int i = 0; i < count; i++)
            {
                list.SetStrField(0, "Item " + i.ToString("00"));
                list.SetIntField(1, 0);
                list.WriteCurrentRecord(i + 1);
            }
            list.CloseDatabase();
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>What the native stand-ins print on standard output while act runs.</summary>
        public static string NativeOutput(Action act)
        {
            string path = Path.GetTempFileName();
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                int saved = dup(1);
                dup2(file.SafeFileHandle.DangerousGetHandle().ToInt32(), 1);
                try { act(); }
                finally { dup2(saved, 1); close(saved); }
            }
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }
    }
}

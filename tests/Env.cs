using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DatabaseManager;
using Library;
using Library.Definitions;
using Library.Design;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One engine for all tests, started as the programs start it, from a Settings.xml beside
    /// Library.dll; each test makes its own database through the DatabaseManager.
    /// </summary>
    static class Env
    {
        public static readonly string Dir = Paths.ApplicationDirectory;
        public const string Password = "secret";

        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        static Env()
        {
            // Windows Forms under Mono hands work posted by a BackgroundWorker to the thread that
            // first made its synchronization context, so that thread is made here. It runs only
            // what Ui hands it, while the caller waits: two threads that pump X11 at once crash Mono.
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                new Control().CreateControl();
                ready.Set();
                foreach (Action work in uiWork.GetConsumingEnumerable())
                    work();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();

            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
            new Engine();
            WriteSettings();
            Engine.Instance.InitializeSettings();
        }

        public static void Start() { }

        /// <summary>Runs the action on the thread that gets the posted work, and waits for it.</summary>
        public static void Ui(Action action)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            uiWork.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            done.WaitOne();
            if (error != null) throw error;
        }

        public static void WriteSettings()
        {
            Engine.Instance.Settings = new EngineSettings { ConnectionString = Connection("Tests"), Password = Password };
            Engine.Instance.SaveSettings();
        }

        /// <summary>A DatabaseManager window that was never shown, ready for its handlers.</summary>
        public static frmMain Manager(string connection = null)
        {
            frmMain form = new frmMain();
            Set(form, "proForm", new ProgressForm("Test"));
            if (connection != null) Engine.Instance.Settings.ConnectionString = connection;
            return form;
        }

        public static string Connection(string name)
        {
            return "Data Source=" + Path.Combine(Dir, name + ".sdf") + ";";
        }

        /// <summary>
        /// Makes a new database with Create/Update Database of the DatabaseManager, points the
        /// library at it and caches its settings.
        /// </summary>
        public static frmMain NewDatabase(string name)
        {
            File.Delete(Path.Combine(Dir, name + ".sdf"));
            frmMain form = Manager(Connection(name));
            Dialogs(() => Call(form, "DoCreate", null, new DoWorkEventArgs(null)));
            new Database(Engine.Instance.Settings).Dispose();
            Engine.Instance.CacheSystemSettings();
            return form;
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// Runs the action while a timer answers the modal windows it opens: the password prompt
        /// gets the password (none cancels it), a message box is noted as "caption: text" and
        /// answered, other dialogs are handed to the given handler.
        /// </summary>
        public static List<string> Dialogs(Action action, string password = null, DialogResult answer = DialogResult.Yes, Action<Form> other = null)
        {
            List<string> seen = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f is frmPassword)
                    {
                        frmPassword p = (frmPassword)f;
                        p.inpPassword.Text = password ?? "";
                        p.DialogResult = password == null ? DialogResult.Cancel : DialogResult.OK;
                    }
                    else if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        seen.Add(f.Text + ": " + Get<string>(f, "msgbox_text"));
                        f.DialogResult = answer;
                    }
                    else if (other != null && f.Modal && f.Visible)
                    {
                        other(f);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Shared
{
    /// <summary>
    /// Answers every message box as soon as it shows (on any thread) and records its text, so code
    /// that calls MessageBox.Show does not block a test. A background thread watches
    /// Application.OpenForms for Mono's message-box form.
    /// </summary>
    public static class MessageBoxes
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly List<string> shown = new List<string>();
        private static Thread watcher;

        /// <summary>The answer given; null (the default) presses the box's first button (OK, Yes, …).</summary>
        public static DialogResult? Reply { get; set; }

        /// <summary>Texts of the boxes shown since the last Clear, in order.</summary>
        public static string[] Shown
        {
            get { lock (shown) return shown.ToArray(); }
        }

        /// <summary>Forgets the recorded texts and sets Reply back to the first button.</summary>
        public static void Clear()
        {
            Start();
            lock (shown)
                shown.Clear();
            Reply = null;
        }

        /// <summary>Starts the watcher (once per process; SimulatedRegister starts it too).</summary>
        public static void Start()
        {
            lock (shown)
            {
                if (watcher != null)
                    return;
                watcher = new Thread(Watch);
                watcher.IsBackground = true;
                watcher.Start();
            }
        }

        private static void Watch()
        {
            HashSet<Form> answered = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(30);
                List<Form> boxes = new List<Form>();
                try
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.GetType().Name == "MessageBoxForm")
                            boxes.Add(form);
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                answered.IntersectWith(boxes);
                foreach (Form box in boxes)
                {
                    if (answered.Contains(box) || !box.IsHandleCreated || !box.Visible)
                        continue;
                    DialogResult? reply = Reply;
                    // Recorded before the box is answered: once its Show returns, Shown holds it.
                    string text = (string)box.GetType().GetField("msgbox_text", Private).GetValue(box);
                    lock (shown)
                        shown.Add(text);
                    try
                    {
                        box.BeginInvoke((MethodInvoker)delegate
                        {
                            if (reply.HasValue)
                                box.DialogResult = reply.Value;
                            else
                                ((Button[])box.GetType().GetField("buttons", Private).GetValue(box))[0].PerformClick();
                        });
                    }
                    catch (InvalidOperationException)
                    {
                        lock (shown)
                            if (shown.LastIndexOf(text) >= 0)
                                shown.RemoveAt(shown.LastIndexOf(text));
                        continue;
                    }
                    answered.Add(box);
                }
            }
        }
    }
}

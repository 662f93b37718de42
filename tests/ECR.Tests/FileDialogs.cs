/*
 * Starts a background watcher thread that polls every 50 ms for a visible file-dialog form, then
 * runs the caller's action on the calling thread. Once such a form appears, the watcher moves onto
 * the form's thread to put the path into the dialog's file name box and click its Open/Save
 * button. The form and its controls are reached through non-public fields by reflection. The
 * watcher stops after one answer, when the action returns, or after 20 seconds.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ECR.Tests
{
    /// <summary>
    /// Answers the next Open/Save file dialog a screen shows with a path, as a user typing the
    /// name and pressing Open/Save would (Mono's managed file dialog).
    /// </summary>
    public static class FileDialogs
    {
        /// <summary>
        /// Flags for reading the non-public instance fields of the dialog form and of FileDialog.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>Runs <paramref name="action"/>, answering the file dialog it opens with <paramref name="path"/>.</summary>
        public static void Answer(string path, Action action)
        {
            // Set by the calling thread once the action returns, so the watcher's loop ends even
            // if no dialog ever appeared.
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                // After 20 seconds the watcher gives up, so a dialog that never opens cannot keep
                // it polling.
                DateTime until = DateTime.Now.AddSeconds(20);
                while (!done && DateTime.Now < until)
                {
                    Thread.Sleep(50);
                    Form form = FindDialog();
                    // Invoke needs the form's handle, so the watcher waits until the form is shown
                    // and its handle exists.
                    if (form == null || !form.Visible || !form.IsHandleCreated)
                        continue;
                    // The dialog form keeps the FileDialog it belongs to in its 'owner' field; the
                    // name box and the button are fields of that FileDialog.
                    FileDialog dialog = (FileDialog)form.GetType().GetField("owner", Private).GetValue(form);
                    try
                    {
                        // Invoke runs the typing and the click on the thread that owns the form;
                        // an exception here is ignored and the next poll tries again.
                        form.Invoke((MethodInvoker)delegate
                        {
                            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
                            ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
                        });
                        // One dialog is answered per call, so the watcher ends here.
                        return;
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            // A background thread cannot keep the process alive if it is still polling.
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                done = true;
                // Waits for the watcher to see done and leave, so it cannot answer a dialog opened
                // by a later call.
                watcher.Join();
            }
        }

        /// <summary>
        /// Returns the first open form whose type is named DialogForm and whose 'owner' field holds
        /// a FileDialog, or null.
        /// </summary>
        private static Form FindDialog()
        {
            try
            {
                // Application.OpenForms can change while this thread enumerates it; the
                // InvalidOperationException that then raises is swallowed and null is returned for
                // this poll.
                foreach (Form form in Application.OpenForms)
                {
                    FieldInfo owner = form.GetType().GetField("owner", Private);
                    if (form.GetType().Name == "DialogForm" && owner != null && owner.GetValue(form) is FileDialog)
                        return form;
                }
            }
            catch (InvalidOperationException)
            {
            }
            return null;
        }
    }
}

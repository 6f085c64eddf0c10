/*
 * Lets tests drive blocking WinForms code. Run starts a 100 ms timer, then calls show, which is
 * expected to open a modal window and pump messages until that window closes. On each tick the
 * timer hands each newly visible form once to the script, and it closes message boxes after saving
 * their text. Find locates controls inside those forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives modal windows from a test: a timer hands each newly shown window to the test's
    /// script and closes every message box, keeping its text; after a minute, or when the script
    /// fails, it closes all.
    /// </summary>
    static class Ui
    {
        public static List<string> Run(Action show, Action<Form> script = null)
        {
            List<string> messages = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            DateTime deadline = DateTime.Now.AddMinutes(1);
            Exception failure = null;
            // A Forms timer ticks on the UI thread, so it keeps firing inside any modal loop that
            // show or the script opens.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // The forms are copied to an array because closing one changes OpenForms
                    // during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Once the deadline has passed, every open form is closed on each tick,
                        // whether seen or not.
                        if (DateTime.Now > deadline)
                            form.Close();
                        else if (!form.Visible || !seen.Add(form))
                            continue;
                        else if (form.GetType().Name == "MessageBoxForm")
                        {
                            // Message boxes are recognised by type name, and their text is read
                            // from a non-public field.
                            messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                            form.Close();
                        }
                        else if (script != null)
                            form.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    script(form);
                                }
                                catch (Exception e)
                                {
                                    // Only the first failure is kept; moving the deadline to now
                                    // makes the next tick close every window so that show returns.
                                    failure = failure ?? e;
                                    deadline = DateTime.Now;
                                }
                            }));
                    }
                };
                timer.Start();
                show();
            }
            if (failure != null)
                throw new Exception("the window script failed", failure);
            return messages;
        }

        public static T Find<T>(Control parent, string name = null) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // Depth first: a child that does not match is searched before its next sibling,
                // the first match wins, and null comes back when there is none.
                T found = child is T && (name == null || child.Name == name) ? (T)child : Find<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}

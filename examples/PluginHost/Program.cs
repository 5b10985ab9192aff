/*
 * Hosts the plug-ins in a bare window. It runs the main program's start-up plus InitializePlugins,
 * then fills three menus from the UI object registry and lists times and invoices with their IDs
 * in Tag. Plug-ins ask for the selected IDs through ResponseEvent, which Answer handles. The two
 * lists are static fields so that Answer, which receives only a key, can reach them. The engine is
 * closed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Library;
using Library.Definitions;

namespace PluginHost
{
    /// <summary>
    /// Does the main application's part for the plug-ins: starts the engine, loads the plug-ins,
    /// shows the menus they fill and answers their questions for the selected times and invoices.
    /// </summary>
    static class Program
    {
        static ListView times, invoices;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            new Engine();
            Engine.Instance.InitializeSettings();
            new Database(Engine.Instance.Settings).Dispose();
            Engine.Instance.CacheSystemSettings();
            Engine.Instance.InitializeTranslations();
            Engine.Instance.InitializePlugins();
            // Settings that a plug-in installed on its first load are read from here on.
            Engine.Instance.CacheSystemSettings();

            Form form = new Form { Text = "Plug-in Host", Width = 640, Height = 420, StartPosition = FormStartPosition.CenterScreen };
            MenuStrip menu = new MenuStrip();
            // Each key names a registry entry that plug-ins fill; a menu whose key has no entries
            // still appears, but empty.
            AddMenu(menu, "Admin", "Main.Admin");
            AddMenu(menu, "Times", "Times.Plugins");
            AddMenu(menu, "Accounting", "Accounting.Print");

            times = NewList("Times", DockStyle.Fill);
            invoices = NewList("Invoices", DockStyle.Right);
            using (Database db = new Database())
            {
                // Each Tag holds the row's ID, which Answer casts back to Guid.
                foreach (Time t in db.Times)
                    times.Items.Add(new ListViewItem(t.Begin + " " + t.Note) { Tag = t.ID });
                foreach (Invoice i in db.Invoices)
                    invoices.Items.Add(new ListViewItem(i.Number + " " + i.Amount) { Tag = i.ID });
            }

            // The handler is attached after both lists exist, so Answer never sees them unset.
            Engine.Instance.UI.ResponseEvent += Answer;
            form.Controls.Add(times);
            form.Controls.Add(invoices);
            // Docking runs from the last control added, so the menu takes the top edge first, then
            // the invoices take the right and the times fill what is left.
            form.Controls.Add(menu);
            form.MainMenuStrip = menu;
            form.FormClosed += delegate { Engine.Instance.Close(); };
            Application.Run(form);
        }

        static void AddMenu(MenuStrip menu, string text, string key)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            // GetObjects can return null, in which case the menu gets no items.
            List<ToolStripItem> entries = Engine.Instance.UI.GetObjects<ToolStripItem>(key);
            if (entries != null)
                item.DropDownItems.AddRange(entries.ToArray());
            menu.Items.Add(item);
        }

        static ListView NewList(string title, DockStyle dock)
        {
            // HideSelection false keeps the selection visible while a menu has focus, since
            // plug-ins act on what is selected.
            ListView list = new ListView { View = View.Details, Dock = dock, Width = 260, FullRowSelect = true, HideSelection = false };
            list.Columns.Add(title, 250);
            return list;
        }

        /// <summary>
        /// The plug-ins ask for the selected IDs; the key comes lower-cased.
        /// </summary>
        static object Answer(string key)
        {
            // Keys arrive lower-cased, so they are compared with lower-case literals; each answer
            // is a List<Guid> of the selected rows, and any other key gets null.
            if (key == "times.selecteditems")
                return times.SelectedItems.Cast<ListViewItem>().Select(i => (Guid)i.Tag).ToList();
            if (key == "accounting.selecteditems")
                return invoices.SelectedItems.Cast<ListViewItem>().Select(i => (Guid)i.Tag).ToList();
            return null;
        }
    }
}

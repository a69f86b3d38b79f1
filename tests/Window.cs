/*
 * Base for UI tests. Each instance copies the shipped server.xml into its own temp folder and
 * writes settings that point the server data and printer output there, and Open then builds
 * FrmMain from those settings as read back. The helpers call Control's protected On* methods by
 * reflection inside Answer, whose timer closes every modal dialog that opens. Tests then check
 * results through Printed, Server and Tiles. Parallel runs are disabled because App.Configuration
 * is static state shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using GalriTec.Evermark.UnitMaster;
using NorthernApex.Evermark.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnitMaster.Tests
{
    /// <summary>Opens FrmMain as Program.Main does, on settings that point at a fresh copy of the
    /// shipped server data, and works it as the operator would.</summary>
    public abstract class Window : IDisposable
    {
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        protected FrmMain Form;

        protected Window()
        {
            Directory.CreateDirectory(mFolder);
            // Throws if server.xml was not copied to the test output folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.xml"), ServerFile);
            App.Configuration = new Settings
            {
                MachineID = "M01", MachineCenter = "RESAW1", ServerDataFile = ServerFile, PrinterFile = PrinterFile
            };
            // Saves the settings so that Open's Settings.Read gets them back the same way the
            // application does.
            App.Configuration.Write();
        }

        protected string ServerFile => Path.Combine(mFolder, "server.xml");
        protected string PrinterFile => Path.Combine(mFolder, "printer.txt");
        /// <summary>
        /// Empty when nothing has been printed yet.
        /// </summary>
        protected string Printed => File.Exists(PrinterFile) ? File.ReadAllText(PrinterFile) : "";

        protected ServerTables Server()
        {
            using var stream = File.OpenRead(ServerFile);
            return (ServerTables) new XmlSerializer(typeof(ServerTables)).Deserialize(stream);
        }

        /// <summary>Closes the window if open, reads the settings file and opens a new one.</summary>
        protected void Open()
        {
            // Disposing the previous form leaves only one FrmMain open at a time.
            Form?.Dispose();
            App.Configuration = Settings.Read();
            Form = new FrmMain();
            Form.Show();
        }

        /// <summary>
        /// GetMethod with NonPublic finds protected methods such as OnClick. A misspelled name
        /// makes GetMethod return null, and the Invoke call then throws.
        /// </summary>
        protected static void Raise(Control control, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { e });

        /// <summary>Runs the action while a timer answers each modal dialog that opens, in turn, with
        /// the given answers (Cancel past their end). Returns the captions of the dialogs.</summary>
        protected static List<string> Answer(Action action, params Func<Form, DialogResult>[] answers)
        {
            var seen = new List<Form>();
            // A Windows Forms timer ticks on the UI thread, so it still fires while the action is
            // blocked inside a modal dialog's message loop.
            using var timer = new Timer { Interval = 50 };
            timer.Tick += (_, _) =>
            {
                // The seen list keeps a dialog from being answered twice. With two answers, the
                // first dialog gets answers[0], the second gets answers[1], and a third gets
                // Cancel.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !seen.Contains(f));
                if (dialog == null)
                    return;
                seen.Add(dialog);
                // Setting DialogResult closes the modal form.
                dialog.DialogResult = seen.Count <= answers.Length ? answers[seen.Count - 1](dialog) : DialogResult.Cancel;
            };
            timer.Start();
            action();
            return seen.Select(f => f.Text).ToList();
        }

        protected static DialogResult Ok(Form dialog) => DialogResult.OK;

        protected static Func<Form, DialogResult> Edit(string field, string text,
            DialogResult result = DialogResult.OK) => dialog =>
        {
            dialog.Controls.Find(field, true)[0].Text = text;
            return result;
        };

        /// <summary>
        /// The start button is driven through a left-button MouseUp, not through OnClick.
        /// </summary>
        protected List<string> Start() => Answer(() =>
            Raise(Form.btnStartProductionRun, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));

        protected List<string> Scan(string labelNum) => Answer(() =>
        {
            Form.txtInboundTicket.Text = labelNum;
            Raise(Form.txtInboundTicket, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        });

        protected List<string> Click(Control control, params Func<Form, DialogResult>[] answers) =>
            Answer(() => Raise(control, "OnClick", EventArgs.Empty), answers);

        /// <summary>
        /// Each tile becomes the texts of its elements joined by spaces, so elements "A1" and "12"
        /// give "A1 12".
        /// </summary>
        protected static string[] Tiles(TileGroup group) =>
            group.Items.Select(t => string.Join(" ", t.Elements.Select(x => x.Text))).ToArray();

        public void Dispose() => Form?.Dispose();
    }
}

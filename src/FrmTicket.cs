using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using NorthernApex.Evermark.Core;

namespace GalriTec.Evermark.UnitMaster
{
    /// <summary>
    /// Shows a label's fields with OK and Cancel. LabelNum is never editable, and a reprint shows
    /// every field read-only. After OK, mEvermarkLabel holds the label as edited, as a new object;
    /// on a reprint it stays the given label.
    /// </summary>
    public class FrmTicket : Form
    {
        public EvermarkLabel mEvermarkLabel;
        private readonly bool mReprint;
        private readonly Dictionary<PropertyInfo, TextBox> mFields = new();

        public FrmTicket(EvermarkLabel label, bool reprint)
        {
            mEvermarkLabel = label;
            mReprint = reprint;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            foreach (var field in typeof(EvermarkLabel).GetProperties())
            {
                var box = new TextBox
                {
                    Name = field.Name, Text = (string) field.GetValue(label), Width = 260,
                    ReadOnly = reprint || field.Name == nameof(EvermarkLabel.LabelNum)
                };
                mFields[field] = box;
                table.Controls.Add(new Label { Text = field.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(box);
            }

            var ok = new Button { Text = @"OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = @"Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = reprint ? $@"Reprint ticket {label.LabelNum}" : $@"Ticket {label.LabelNum}";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !mReprint)
            {
                mEvermarkLabel = new EvermarkLabel();
                foreach (var field in mFields)
                    field.Key.SetValue(mEvermarkLabel, field.Value.Text);
            }

            base.OnFormClosed(e);
        }
    }
}

/*
 * Shows the saved .vibdat files in the data folder, newest first, so the user can pick one to load
 * or delete one. The constructor calls LoadHistoryList, which builds a HistoryItem for each file
 * and binds the list to the list box. Load stores the chosen path in SelectedFilePath and closes
 * with OK, so the caller should read that property only after an OK result. Delete removes the
 * file from disk and then rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace A2300
{
    public class HistoryBrowserForm : Form
    {
        private IContainer components;
        private ListBox lstHistory;
        private Button btn_Load;
        private Button btn_Delete;
        private Button btn_Cancel;

        /// <summary>
        /// Set only by the Load button, so it stays null when the dialog is cancelled.
        /// </summary>
        public string SelectedFilePath { get; private set; }

        private List<HistoryItem> historyItems = new List<HistoryItem>();

        public HistoryBrowserForm()
        {
            InitializeComponent();
            LoadHistoryList();
        }

        private void LoadHistoryList()
        {
            historyItems.Clear();
            // Only the top level of the folder is searched, not subfolders.
            foreach (string filePath in Directory.GetFiles(Form1.DataFolder, "*.vibdat"))
            {
                // If reading one file fails, that file is skipped and the rest are still listed.
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(filePath);
                    DateTime saveTime;
                    // Every "Data" is removed from the name, and what remains must match
                    // yyyyMMdd_HHmmss exactly, using the current culture because the provider is
                    // null.
                    if (DateTime.TryParseExact(fileName.Replace("Data", ""), "yyyyMMdd_HHmmss", null, DateTimeStyles.None, out saveTime))
                    {
                        historyItems.Add(new HistoryItem { FilePath = filePath, FileName = fileName, SaveTime = saveTime });
                    }
                    else
                    {
                        // Any name that does not match falls back to the file's last write time,
                        // so every listed file still gets a time to sort by.
                        DateTime lastWriteTime = File.GetLastWriteTime(filePath);
                        historyItems.Add(new HistoryItem { FilePath = filePath, FileName = fileName, SaveTime = lastWriteTime });
                    }
                }
                catch
                {
                }
            }
            // Sorting comes after both kinds of time are filled in, so parsed and fallback times
            // are ordered together.
            historyItems = historyItems.OrderByDescending(x => x.SaveTime).ToList();
            // Clearing the data source first drops the old binding before the new list is
            // attached.
            lstHistory.DataSource = null;
            lstHistory.DataSource = historyItems;
            lstHistory.DisplayMember = "DisplayName";
            lstHistory.ValueMember = "FilePath";
        }

        private void btn_Load_Click(object sender, EventArgs e)
        {
            if (lstHistory.SelectedItem == null)
            {
                MessageBox.Show("Select history data first！", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // The cast holds because the list box is bound only to HistoryItem objects.
            SelectedFilePath = ((HistoryItem)lstHistory.SelectedItem).FilePath;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btn_Delete_Click(object sender, EventArgs e)
        {
            if (lstHistory.SelectedItem == null)
            {
                MessageBox.Show("Select data to delete！", "Tips");
                return;
            }
            if (MessageBox.Show("Delete selected data？This operation cannot be undone。", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                string filePath = ((HistoryItem)lstHistory.SelectedItem).FilePath;
                try
                {
                    // If the delete throws, the list is not reloaded and the item stays on screen.
                    File.Delete(filePath);
                    LoadHistoryList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Delete Failed：" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HistoryBrowserForm));
            lstHistory = new ListBox();
            btn_Load = new Button();
            btn_Delete = new Button();
            btn_Cancel = new Button();
            this.SuspendLayout();
            // 
            // lstHistory
            // 
            lstHistory.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lstHistory.FormattingEnabled = true;
            lstHistory.ItemHeight = 20;
            lstHistory.Location = new Point(3, 13);
            lstHistory.Name = "lstHistory";
            lstHistory.Size = new Size(798, 284);
            lstHistory.TabIndex = 0;
            // 
            // btn_Load
            // 
            btn_Load.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btn_Load.Location = new Point(34, 347);
            btn_Load.Name = "btn_Load";
            btn_Load.Size = new Size(152, 54);
            btn_Load.TabIndex = 1;
            btn_Load.Text = "Load";
            btn_Load.UseVisualStyleBackColor = true;
            btn_Load.Click += new EventHandler(btn_Load_Click);
            // 
            // btn_Delete
            // 
            btn_Delete.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btn_Delete.Location = new Point(297, 347);
            btn_Delete.Name = "btn_Delete";
            btn_Delete.Size = new Size(152, 54);
            btn_Delete.TabIndex = 2;
            btn_Delete.Text = "Delete";
            btn_Delete.UseVisualStyleBackColor = true;
            btn_Delete.Click += new EventHandler(btn_Delete_Click);
            // 
            // btn_Cancel
            // 
            btn_Cancel.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btn_Cancel.Location = new Point(559, 347);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new Size(152, 54);
            btn_Cancel.TabIndex = 3;
            btn_Cancel.Text = "Cancel";
            btn_Cancel.UseVisualStyleBackColor = true;
            btn_Cancel.Click += new EventHandler(btn_Cancel_Click);
            // 
            // HistoryBrowserForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(btn_Cancel);
            this.Controls.Add(btn_Delete);
            this.Controls.Add(btn_Load);
            this.Controls.Add(lstHistory);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HistoryBrowserForm";
            this.Text = "Manager";
            this.ResumeLayout(false);
        }

        private class HistoryItem
        {
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public DateTime SaveTime { get; set; }
            public int PointCount { get; set; }

            /// <summary>
            /// Shows the time as yyyy-MM-dd HH:mm:ss, then two spaces, then the file name without
            /// its extension.
            /// </summary>
            public string DisplayName
            {
                get { return string.Format("{0:yyyy-MM-dd HH:mm:ss}  {1}", SaveTime, FileName); }
            }
        }
    }
}

/*
 * A fixed-size modal dialog that asks for five free-text report fields and closes with OK or
 * Cancel. Each public property reads its text box when called, so the caller reads the values
 * after ShowDialog returns and before the form is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace A2300
{
    public class InfoDialog : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label lblCompany;
        private Label lblDevice;
        private Label lblTestPoint;
        private Label lblOperator;
        private Label lblRemark;
        private TextBox txtCompany;
        private TextBox txtDevice;
        private TextBox txtTestPoint;
        private TextBox txtOperator;
        private TextBox txtRemark;
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel btnPanel;

        /// <summary>
        /// Leading and trailing spaces are trimmed, so a field left blank or holding only spaces
        /// gives an empty string.
        /// </summary>
        public string Company
        {
            get { return txtCompany.Text.Trim(); }
        }

        public string Device
        {
            get { return txtDevice.Text.Trim(); }
        }

        public string TestPoint
        {
            get { return txtTestPoint.Text.Trim(); }
        }

        public string Operator
        {
            get { return txtOperator.Text.Trim(); }
        }

        public string Remark
        {
            get { return txtRemark.Text.Trim(); }
        }

        public InfoDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK accepts every field as it is, including empty ones, because nothing is checked before
        /// closing.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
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

        /// <summary>
        /// Lays out a two-column table with a fixed 100-pixel label column and five 33-pixel rows.
        /// The last row spans both columns and fills the remaining height with the buttons. Because
        /// that row flows right to left, Cancel, which is added first, ends up on the right.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InfoDialog));
            tableLayoutPanel = new TableLayoutPanel();
            lblCompany = new Label();
            txtCompany = new TextBox();
            lblDevice = new Label();
            txtDevice = new TextBox();
            lblTestPoint = new Label();
            txtTestPoint = new TextBox();
            lblOperator = new Label();
            txtOperator = new TextBox();
            lblRemark = new Label();
            txtRemark = new TextBox();
            btnPanel = new FlowLayoutPanel();
            btnCancel = new Button();
            btnOK = new Button();
            tableLayoutPanel.SuspendLayout();
            btnPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Controls.Add(lblCompany, 0, 0);
            tableLayoutPanel.Controls.Add(txtCompany, 1, 0);
            tableLayoutPanel.Controls.Add(lblDevice, 0, 1);
            tableLayoutPanel.Controls.Add(txtDevice, 1, 1);
            tableLayoutPanel.Controls.Add(lblTestPoint, 0, 2);
            tableLayoutPanel.Controls.Add(txtTestPoint, 1, 2);
            tableLayoutPanel.Controls.Add(lblOperator, 0, 3);
            tableLayoutPanel.Controls.Add(txtOperator, 1, 3);
            tableLayoutPanel.Controls.Add(lblRemark, 0, 4);
            tableLayoutPanel.Controls.Add(txtRemark, 1, 4);
            tableLayoutPanel.Controls.Add(btnPanel, 0, 5);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 6;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Size = new Size(400, 262);
            tableLayoutPanel.TabIndex = 0;
            // 
            // lblCompany
            // 
            lblCompany.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblCompany.Location = new Point(3, 0);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new Size(94, 22);
            lblCompany.TabIndex = 0;
            lblCompany.Text = "Company：";
            lblCompany.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtCompany
            // 
            txtCompany.Dock = DockStyle.Fill;
            txtCompany.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            txtCompany.Location = new Point(103, 3);
            txtCompany.Name = "txtCompany";
            txtCompany.Size = new Size(294, 28);
            txtCompany.TabIndex = 1;
            // 
            // lblDevice
            // 
            lblDevice.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblDevice.Location = new Point(3, 33);
            lblDevice.Name = "lblDevice";
            lblDevice.Size = new Size(94, 22);
            lblDevice.TabIndex = 2;
            lblDevice.Text = "Equipment：";
            lblDevice.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtDevice
            // 
            txtDevice.Dock = DockStyle.Fill;
            txtDevice.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            txtDevice.Location = new Point(103, 36);
            txtDevice.Name = "txtDevice";
            txtDevice.Size = new Size(294, 28);
            txtDevice.TabIndex = 3;
            // 
            // lblTestPoint
            // 
            lblTestPoint.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblTestPoint.Location = new Point(3, 66);
            lblTestPoint.Name = "lblTestPoint";
            lblTestPoint.Size = new Size(94, 22);
            lblTestPoint.TabIndex = 4;
            lblTestPoint.Text = "Point：";
            lblTestPoint.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtTestPoint
            // 
            txtTestPoint.Dock = DockStyle.Fill;
            txtTestPoint.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            txtTestPoint.Location = new Point(103, 69);
            txtTestPoint.Name = "txtTestPoint";
            txtTestPoint.Size = new Size(294, 28);
            txtTestPoint.TabIndex = 5;
            // 
            // lblOperator
            // 
            lblOperator.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblOperator.Location = new Point(3, 99);
            lblOperator.Name = "lblOperator";
            lblOperator.Size = new Size(94, 22);
            lblOperator.TabIndex = 6;
            lblOperator.Text = "Operator：";
            lblOperator.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtOperator
            // 
            txtOperator.Dock = DockStyle.Fill;
            txtOperator.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            txtOperator.Location = new Point(103, 102);
            txtOperator.Name = "txtOperator";
            txtOperator.Size = new Size(294, 28);
            txtOperator.TabIndex = 7;
            // 
            // lblRemark
            // 
            lblRemark.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblRemark.Location = new Point(3, 132);
            lblRemark.Name = "lblRemark";
            lblRemark.Size = new Size(94, 22);
            lblRemark.TabIndex = 8;
            lblRemark.Text = "Remark：";
            lblRemark.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtRemark
            // 
            txtRemark.Dock = DockStyle.Fill;
            txtRemark.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            txtRemark.Location = new Point(103, 135);
            txtRemark.Name = "txtRemark";
            txtRemark.Size = new Size(294, 28);
            txtRemark.TabIndex = 9;
            // 
            // btnPanel
            // 
            tableLayoutPanel.SetColumnSpan(btnPanel, 2);
            btnPanel.Controls.Add(btnCancel);
            btnPanel.Controls.Add(btnOK);
            btnPanel.Dock = DockStyle.Fill;
            btnPanel.FlowDirection = FlowDirection.RightToLeft;
            btnPanel.Location = new Point(3, 168);
            btnPanel.Name = "btnPanel";
            btnPanel.Size = new Size(394, 91);
            btnPanel.TabIndex = 10;
            // 
            // btnCancel
            // 
            btnCancel.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btnCancel.Location = new Point(203, 3);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(188, 40);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // btnOK
            // 
            btnOK.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            btnOK.Location = new Point(9, 3);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(188, 40);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // InfoDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(400, 262);
            this.Controls.Add(tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Report Info";
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            btnPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

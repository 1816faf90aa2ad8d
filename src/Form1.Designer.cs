namespace A2300
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgv_FileList = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.dgv_DataDetail = new System.Windows.Forms.DataGridView();
            this.plotView1 = new OxyPlot.WindowsForms.PlotView();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.cbo_Serial = new System.Windows.Forms.ComboBox();
            this.btn_OpenClose = new System.Windows.Forms.Button();
            this.btn_LoadData = new System.Windows.Forms.Button();
            this.btn_Trend = new System.Windows.Forms.Button();
            this.btn_WAVE = new System.Windows.Forms.Button();
            this.btn_FFT = new System.Windows.Forms.Button();
            this.btn_EXCEL = new System.Windows.Forms.Button();
            this.btn_WORD = new System.Windows.Forms.Button();
            this.btn_SaveData = new System.Windows.Forms.Button();
            this.btn_DataManager = new System.Windows.Forms.Button();
            this.btn_Unit = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_FileList)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DataDetail)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(3, 53);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgv_FileList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Size = new System.Drawing.Size(1576, 679);
            this.splitContainer1.SplitterDistance = 208;
            this.splitContainer1.TabIndex = 10;
            // 
            // dgv_FileList
            // 
            this.dgv_FileList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_FileList.ColumnHeadersHeight = 29;
            this.dgv_FileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_FileList.Location = new System.Drawing.Point(0, 0);
            this.dgv_FileList.Name = "dgv_FileList";
            this.dgv_FileList.RowHeadersWidth = 51;
            this.dgv_FileList.RowTemplate.Height = 27;
            this.dgv_FileList.Size = new System.Drawing.Size(208, 679);
            this.dgv_FileList.TabIndex = 3;
            this.dgv_FileList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_FileList_CellClick);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.dgv_DataDetail, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.plotView1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 250F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(1364, 679);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // dgv_DataDetail
            // 
            this.dgv_DataDetail.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_DataDetail.ColumnHeadersHeight = 29;
            this.dgv_DataDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_DataDetail.Location = new System.Drawing.Point(3, 3);
            this.dgv_DataDetail.Name = "dgv_DataDetail";
            this.dgv_DataDetail.RowHeadersWidth = 51;
            this.dgv_DataDetail.RowTemplate.Height = 27;
            this.dgv_DataDetail.Size = new System.Drawing.Size(1358, 244);
            this.dgv_DataDetail.TabIndex = 2;
            // 
            // plotView1
            // 
            this.plotView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotView1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.plotView1.Location = new System.Drawing.Point(3, 253);
            this.plotView1.Name = "plotView1";
            this.plotView1.PanCursor = System.Windows.Forms.Cursors.Hand;
            this.plotView1.Size = new System.Drawing.Size(1358, 423);
            this.plotView1.TabIndex = 1;
            this.plotView1.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
            this.plotView1.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.plotView1.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.cbo_Serial);
            this.flowLayoutPanel1.Controls.Add(this.btn_OpenClose);
            this.flowLayoutPanel1.Controls.Add(this.btn_LoadData);
            this.flowLayoutPanel1.Controls.Add(this.btn_Trend);
            this.flowLayoutPanel1.Controls.Add(this.btn_WAVE);
            this.flowLayoutPanel1.Controls.Add(this.btn_FFT);
            this.flowLayoutPanel1.Controls.Add(this.btn_EXCEL);
            this.flowLayoutPanel1.Controls.Add(this.btn_WORD);
            this.flowLayoutPanel1.Controls.Add(this.btn_SaveData);
            this.flowLayoutPanel1.Controls.Add(this.btn_DataManager);
            this.flowLayoutPanel1.Controls.Add(this.btn_Unit);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1576, 44);
            this.flowLayoutPanel1.TabIndex = 18;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // cbo_Serial
            // 
            this.cbo_Serial.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbo_Serial.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbo_Serial.FormattingEnabled = true;
            this.cbo_Serial.Location = new System.Drawing.Point(8, 8);
            this.cbo_Serial.Margin = new System.Windows.Forms.Padding(8, 8, 28, 3);
            this.cbo_Serial.Name = "cbo_Serial";
            this.cbo_Serial.Size = new System.Drawing.Size(173, 28);
            this.cbo_Serial.TabIndex = 9;
            // 
            // btn_OpenClose
            // 
            this.btn_OpenClose.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_OpenClose.Location = new System.Drawing.Point(213, 3);
            this.btn_OpenClose.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_OpenClose.Name = "btn_OpenClose";
            this.btn_OpenClose.Size = new System.Drawing.Size(128, 36);
            this.btn_OpenClose.TabIndex = 7;
            this.btn_OpenClose.Text = "Connect";
            this.btn_OpenClose.Click += new System.EventHandler(this.btn_OpenClose_Click);
            // 
            // btn_LoadData
            // 
            this.btn_LoadData.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_LoadData.Location = new System.Drawing.Point(349, 3);
            this.btn_LoadData.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_LoadData.Name = "btn_LoadData";
            this.btn_LoadData.Size = new System.Drawing.Size(128, 36);
            this.btn_LoadData.TabIndex = 5;
            this.btn_LoadData.Text = "Load";
            this.btn_LoadData.Click += new System.EventHandler(this.btn_LoadData_Click);
            // 
            // btn_Trend
            // 
            this.btn_Trend.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_Trend.Location = new System.Drawing.Point(485, 3);
            this.btn_Trend.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_Trend.Name = "btn_Trend";
            this.btn_Trend.Size = new System.Drawing.Size(128, 36);
            this.btn_Trend.TabIndex = 14;
            this.btn_Trend.Text = "Trendcy";
            this.btn_Trend.Click += new System.EventHandler(this.btn_Trend_Click);
            // 
            // btn_WAVE
            // 
            this.btn_WAVE.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_WAVE.Location = new System.Drawing.Point(621, 3);
            this.btn_WAVE.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_WAVE.Name = "btn_WAVE";
            this.btn_WAVE.Size = new System.Drawing.Size(128, 36);
            this.btn_WAVE.TabIndex = 11;
            this.btn_WAVE.Text = "Wave";
            this.btn_WAVE.Click += new System.EventHandler(this.btn_WAVE_Click);
            // 
            // btn_FFT
            // 
            this.btn_FFT.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_FFT.Location = new System.Drawing.Point(757, 3);
            this.btn_FFT.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_FFT.Name = "btn_FFT";
            this.btn_FFT.Size = new System.Drawing.Size(128, 36);
            this.btn_FFT.TabIndex = 13;
            this.btn_FFT.Text = "Spectrum";
            this.btn_FFT.Click += new System.EventHandler(this.btn_FFT_Click);
            // 
            // btn_EXCEL
            // 
            this.btn_EXCEL.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_EXCEL.Location = new System.Drawing.Point(893, 3);
            this.btn_EXCEL.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_EXCEL.Name = "btn_EXCEL";
            this.btn_EXCEL.Size = new System.Drawing.Size(128, 36);
            this.btn_EXCEL.TabIndex = 16;
            this.btn_EXCEL.Text = "ToExcel";
            this.btn_EXCEL.Click += new System.EventHandler(this.btn_EXCEL_Click);
            // 
            // btn_WORD
            // 
            this.btn_WORD.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_WORD.Location = new System.Drawing.Point(1029, 3);
            this.btn_WORD.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_WORD.Name = "btn_WORD";
            this.btn_WORD.Size = new System.Drawing.Size(128, 36);
            this.btn_WORD.TabIndex = 15;
            this.btn_WORD.Text = "ToWord";
            this.btn_WORD.Click += new System.EventHandler(this.btn_WORD_Click);
            // 
            // btn_SaveData
            // 
            this.btn_SaveData.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_SaveData.Location = new System.Drawing.Point(1165, 3);
            this.btn_SaveData.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_SaveData.Name = "btn_SaveData";
            this.btn_SaveData.Size = new System.Drawing.Size(128, 36);
            this.btn_SaveData.TabIndex = 17;
            this.btn_SaveData.Text = "Save";
            this.btn_SaveData.Click += new System.EventHandler(this.btn_SaveData_Click);
            // 
            // btn_DataManager
            // 
            this.btn_DataManager.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_DataManager.Location = new System.Drawing.Point(1301, 3);
            this.btn_DataManager.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_DataManager.Name = "btn_DataManager";
            this.btn_DataManager.Size = new System.Drawing.Size(128, 36);
            this.btn_DataManager.TabIndex = 18;
            this.btn_DataManager.Text = "Manager";
            this.btn_DataManager.Click += new System.EventHandler(this.btn_DataManager_Click);
            // 
            // btn_Unit
            // 
            this.btn_Unit.Font = new System.Drawing.Font("宋体", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_Unit.Location = new System.Drawing.Point(1437, 3);
            this.btn_Unit.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btn_Unit.Name = "btn_Unit";
            this.btn_Unit.Size = new System.Drawing.Size(128, 36);
            this.btn_Unit.TabIndex = 19;
            this.btn_Unit.Text = "Unit";
            this.btn_Unit.Click += new System.EventHandler(this.btn_Unit_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1582F));
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1582, 755);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar1.Location = new System.Drawing.Point(3, 738);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(1576, 14);
            this.progressBar1.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1582, 755);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Weltatro-V1.08";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_FileList)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DataDetail)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label statusLabel;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgv_FileList;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.DataGridView dgv_DataDetail;
        private OxyPlot.WindowsForms.PlotView plotView1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ComboBox cbo_Serial;
        private System.Windows.Forms.Button btn_OpenClose;
        private System.Windows.Forms.Button btn_LoadData;
        private System.Windows.Forms.Button btn_Trend;
        private System.Windows.Forms.Button btn_WAVE;
        private System.Windows.Forms.Button btn_FFT;
        private System.Windows.Forms.Button btn_WORD;
        private System.Windows.Forms.Button btn_EXCEL;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btn_SaveData;
        private System.Windows.Forms.Button btn_DataManager;
        private System.Windows.Forms.Button btn_Unit;
    }
}

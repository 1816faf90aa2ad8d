using MathNet.Numerics.IntegralTransforms;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace A2300
{
    public partial class Form1 : Form
    {
        #region 串口参数

        /// <summary>
        /// 串口对象 - 用于与A2300测振仪进行通信
        /// 负责发送命令和接收测振仪返回的数据
        /// </summary>
        SerialPort serialPort = new SerialPort();
        
        /// <summary>
        /// FFT采样率 - 数据采集的采样频率
        /// </summary>
        public static double SamplingRate = 25000.0;

        /// <summary>
        /// 连接序号 - 连接命令中发送给测振仪的序号
        /// </summary>
        private uint serialNumber = 670;

        #endregion

        #region 缓冲管理

        /// <summary>
        /// 缓冲区大小常量 - 定义环形缓冲区的大小
        /// </summary>
        private const int BufferSize = 409600;
        
        /// <summary>
        /// 环形缓冲区 - 用于存储接收到的串口数据
        /// </summary>
        private readonly object bufferLock = new object();
        /// <summary>
        /// Bytes from the port land here until ProcessBufferData cuts frames out of them. The
        /// writer in SerialPort_DataReceived and that parser can run on different threads, so both
        /// touch the array and the two indexes below only while holding bufferLock.
        /// </summary>
        private byte[] ringBuffer = new byte[BufferSize];
        /// <summary>
        /// bufferHead is where the next byte goes and bufferTail is the oldest byte not yet
        /// consumed. Equal values mean the buffer is empty, so at most BufferSize - 1 bytes are
        /// held. The number of bytes waiting is (head - tail + BufferSize) % BufferSize; for
        /// example, head 5 and tail 409598 give 7.
        /// </summary>
        private int bufferHead = 0, bufferTail = 0;

        #endregion

        #region 数据部分

        /// <summary>
        /// 帧头帧尾常量 - 通信帧的起始与结束标识
        /// </summary>
        private const byte HEAD = 0xF2, TAIL = 0xF3;

        /// <summary>
        /// 地址域常量 - 通信协议中的固定地址域字段
        /// </summary>
        private const byte ADDR = 0x93;

        /// <summary>
        /// 连接命令常量 - 建立通信连接的命令码
        /// </summary>
        private const byte CMD_CONNECT = 0x01;
        
        /// <summary>
        /// 首次查询命令常量 - 查询测振仪测点配置的命令码
        /// </summary>
        private const byte CMD_FIRST_ASK = 0x05; // 5
        
        /// <summary>
        /// 测点查询命令常量 - 查询特定测点配置信息的命令码
        /// </summary>
        private const byte CMD_POINT_ASK = 0x07;  // 7

        /// <summary>
        /// 取值命令常量 - 获取测振数据数值的命令码
        /// </summary>
        private const byte CMD_GET_VALUE = 0x09; // 9
        
        /// <summary>
        /// 读取波形命令常量 - 获取波形数据的命令码
        /// </summary>
        private const byte CMD_GET_WAVE = 0x0B;  // 11
        
        /// <summary>
        /// 离线命令常量 - 断开连接的命令码
        /// </summary>
        private const byte CMD_OFFLINE = 0x03;  // 3

        /// <summary>
        /// 测振仪响应常量 - 测振仪对连接命令的响应码
        /// </summary>
        private const byte RESP_CONNECT = 0x02;
        
        /// <summary>
        /// 测点表响应常量 - 测振仪返回测点列表的响应码
        /// </summary>
        private const byte RESP_POINT_LIST = 0x06;
        
        /// <summary>
        /// 测点信息响应常量 - 测振仪返回测点详细信息的响应码
        /// </summary>
        private const byte RESP_POINT_INFO = 0x08;
        
        /// <summary>
        /// 数值响应常量 - 测振仪返回测量数值的响应码
        /// </summary>
        private const byte RESP_VALUE = 0x0A;
        
        /// <summary>
        /// 波形响应常量 - 测振仪返回波形数据的响应码
        /// </summary>
        private const byte RESP_WAVE = 0x0C;

        /// <summary>
        /// 设备连接状态标志 - 标识当前是否已与测振仪建立连接
        /// </summary>
        private bool isDeviceConnected = false;
        
        /// <summary>
        /// 当前选中的测点数据 - 包含测点的基本信息、测量值和波形数据
        /// </summary>
        private PointData currentPoint;
        
        /// <summary>
        /// 当前测点的数值组数 - 记录当前测点包含的数值组数量
        /// </summary>
        private int vcnt = 0;
        
        /// <summary>
        /// 当前测点的波形组数 - 记录当前测点包含的波形组数量
        /// </summary>
        private int fcnt = 0;
        
        /// <summary>
        /// 测点数据类 - 包含测点的所有相关信息
        /// </summary>
        public class PointData
        {
            /// <summary>
            /// 测点编号 - 用于标识测点的唯一ID
            /// </summary>
            public byte PointNum { get; set; }
            
            /// <summary>
            /// 数值个数 - 记录当前测点包含的数值类数据组数量
            /// </summary>
            public byte ValueNum { get; set; }
            
            /// <summary>
            /// 主参数类型 - 标识当前测点的主参数类型（加速度/速度/位移）
            /// </summary>
            public int MainPara { get; set; }
            
            /// <summary>
            /// 数据详情集合 - 存储测点的配置信息、测量数值及工况参数
            /// </summary>
            public List<DataDetailRow> DataRow { get; set; } = new List<DataDetailRow>();
            
            /// <summary>
            /// 波形数据集合 - 存储测点的波形数据，用于时域和频域分析
            /// </summary>
            public List<byte[]> WaveList { get; set; } = new List<byte[]>();
            
            /// <summary>
            /// 原始测量数据 - 存储未经处理的原始字节数据
            /// </summary>
            public List<byte[]> RawValueBytes { get; set; } = new List<byte[]>();

            /// <summary>
            /// 采样率 - 测点波形的采样频率
            /// </summary>
            public double SamplingRate { get; set; } = 25000.0;
        }
        
        /// <summary>
        /// 数据采集超时时间 - 每次请求数据的最大等待时间（毫秒）
        /// 设置为2000ms，超过此时间将认为请求失败
        /// </summary>
        private const int TIMEOUT_NORMAL = 2000;
        
        /// <summary>
        /// 波形数据采集超时时间 - 波形数据请求的最大等待时间（毫秒）
        /// 设置为2000ms
        /// </summary>
        private const int TIMEOUT_WAVE = 2000;
        
        /// <summary>
        /// 设备连接重试次数 - 连接失败时的最大重试次数
        /// 设置为10次
        /// </summary>
        private const int MAX_CONNECT_RETRY = 10;
        
        /// <summary>
        /// 每帧传输组数 - 测振仪每次传输数据帧中的数据组数
        /// 默认为8组
        /// </summary>
        private const int GROUPS_PER_FRAME = 8;
        
        /// <summary>
        /// 数据详情显示行集合 - 绑定到DataGridView的当前测点数据显示
        /// </summary>
        private BindingList<DataDetailRow> detailRows = new BindingList<DataDetailRow>();
        
        /// <summary>
        /// 点数据绑定列表 - 绑定到测点DataGridView的数据列表
        /// </summary>
        private BindingList<PointData> pointBindingList = new BindingList<PointData>(); 
        
        /// <summary>
        /// 全局点数据字典 - 存储所有已采集的测点数据
        /// </summary>
        private Dictionary<int, PointData> allPointData = new Dictionary<int, PointData>();
        
        /// <summary>
        /// 响应事件 - 用于线程同步，等待测振仪响应
        /// </summary>
        private AutoResetEvent responseEvent = new AutoResetEvent(false);
        
        /// <summary>
        /// 波形图模型 - OxyPlot绘图模型，显示时域波形
        /// </summary>
        private PlotModel waveModel = null;
        
        /// <summary>
        /// FFT图模型 - OxyPlot绘图模型，显示频域频谱
        /// </summary>
        private PlotModel fftModel = null;
        
        /// <summary>
        /// 趋势图模型 - OxyPlot绘图模型，显示参数变化趋势
        /// </summary>
        private PlotModel trendModel = null;
        
        /// <summary>
        /// 最后响应数据 - 存储最近一次从测振仪接收的原始响应数据
        /// </summary>
        private byte[] lastResponseData;
        
        /// <summary>
        /// 最后响应命令码 - 存储最近一次从测振仪接收的响应命令码
        /// </summary>
        private byte lastResponseCmd;
        
        /// <summary>
        /// 响应有效性标志 - 标识当前接收的响应是否有效
        /// </summary>
        private bool responseValid = false;
        
        /// <summary>
        /// 当前图表模式 - 标识当前显示的图表类型
        /// 可选值："Wave"（波形图）、"FFT"（频谱图）、"Trend"（趋势图）
        /// </summary>
        private string currentPlotMode = "Wave";
        
        /// <summary>
        /// 趋势图参数索引 - 标识当前趋势图显示哪个物理参数
        /// 0=加速度, 1=速度, 2=位移
        /// </summary>
        private static int trendPhysicalIndex = 0;
        
        /// <summary>
        /// 公制单位标志 - 标识当前是否使用公制单位（true: 公制, false: 英制）
        /// </summary>
        private static bool isMetric = true;
        
        /// <summary>
        /// 数据存储文件夹路径 - 用于保存历史数据文件
        /// 默认存储在程序启动目录下的History文件夹
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Application.StartupPath, "History");

        #endregion

        #region 转换系数
        //标准单位与英寸的转换系数
        private const double MPS2_TO_G = 0.1019716;
        /// <summary>
        /// Metric-to-imperial factors: 1/9.80665 for m/s² to g, 1/25.4 for mm/s to in/s, and
        /// 1000/25.4 for mm to mil, since a mil is 0.001 in. Example: 25.4 mm × 39.3701 ≈ 1000 mil.
        /// ConvertUnits applies them as floats.
        /// </summary>
        private const double MMS_TO_IPS = 0.0393701;
        private const double MM_TO_MIL = 39.3701;

        //英寸与标准单位的转换系数
        private const double G_TO_MPS2 = 9.80665;
        /// <summary>
        /// Together with G_TO_MPS2 above, these are the inverses of the metric-to-imperial factors:
        /// 25.4 mm/s per in/s and 0.0254 mm per mil, since 1 mil = 0.001 in = 0.0254 mm.
        /// </summary>
        private const double IPS_TO_MMS = 25.4;
        private const double MIL_TO_MM = 0.0254;

        #endregion

        #region 测振仪

        /// <summary>
        /// Order matters here. The history folder must exist before anything saves into it,
        /// InitializeComponent must create the controls before any of them is touched, and InitGrid
        /// must bind the grids before a Load or a file load fills the binding lists.
        /// </summary>
        public Form1()
        {
            // 确保数据文件夹存在
            if (!Directory.Exists(DataFolder))
            {
                // Created up front so that SaveDataToBin can open a file in DataFolder without
                // checking the folder itself.
                Directory.CreateDirectory(DataFolder);
            }

            InitializeComponent();

            // 初始化状态标签
            if (statusLabel == null)
            {
                // InitializeComponent declares statusLabel but never creates it, so this branch
                // always runs. It adds a plain label docked to the form's bottom edge, which
                // UpdateStatus and the export handlers write into.
                statusLabel = new Label();
                statusLabel.Text = "Ready";
                statusLabel.Dock = DockStyle.Bottom;
                this.Controls.Add(statusLabel);
            }

            // 初始化进度条
            if (progressBar1 == null)
            {
                // InitializeComponent already places progressBar1 in the bottom row of
                // tableLayoutPanel1, so this fallback runs only if that control were missing.
                progressBar1 = new ProgressBar();
                progressBar1.Dock = DockStyle.Bottom;
                progressBar1.Height = 20;
                this.Controls.Add(progressBar1);
            }

            // 启用双缓冲
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // UpdateStyles applies the style bits just set, so the form paints through an
            // off-screen buffer.
            this.UpdateStyles();

            // InitForm hooks the port drop-down and the row clicks. InitSerial sets the line
            // parameters and the receive handler. InitWaveAndFFTModels ends by showing an empty
            // wave model in plotView1.
            InitForm();
            InitSerial();
            InitPlot();
            InitGrid(); // 必须在加载数据前初始化
            InitWaveAndFFTModels();
        } 

        private void InitForm()
        {
            // 绑定串口下拉框事件
            if (cbo_Serial != null)
            {
                // The port list is rebuilt each time the drop-down opens, so ports that appear
                // after start-up can still be picked.
                cbo_Serial.DropDown += (s, e) => RefreshSerialPort();
            }

            // 初始化连接按钮颜色
            if (btn_OpenClose != null)
            {
                btn_OpenClose.BackColor = Color.LightGray;
            }

            // 初始化FileList
            if (dgv_FileList != null)
            {
                dgv_FileList.CellClick += Dgv_FileList_CellClick;

            }
        }

        /// <summary>
        /// 初始化串口参数
        /// </summary>
        private void InitSerial()
        {
            // 9600 baud, 8 data bits, no parity and one stop bit. The port name is set only when
            // Connect is pressed.
            serialPort.BaudRate = 9600;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;


            // DataReceived is raised on a thread the port owns, not on the UI thread. The handler
            // therefore touches only the ring buffer and the shared response fields, never a
            // control.
            serialPort.DataReceived += SerialPort_DataReceived;

            // Mono never raises DataReceived, so there one background reader hands waiting bytes
            // to the same handler, one call at a time, keeping the frames in order.
            if (Type.GetType("Mono.Runtime") != null)
            {
                new Thread(() =>
                {
                    // Polls until the form is disposed. As a background thread it does not keep
                    // the process alive, and the 10 ms sleep bounds how long bytes wait before
                    // they are parsed.
                    while (!IsDisposed)
                    {
                        if (serialPort.IsOpen)
                        {
                            // Passing null for the event arguments works because the handler never
                            // reads them.
                            SerialPort_DataReceived(serialPort, null);
                        }
                        Thread.Sleep(10);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// 初始化波形图和FFT图的模型
        /// </summary>
        private void InitWaveAndFFTModels()
        {

            // Placeholder models for the three views. DrawWaveform, DrawSpectrum and
            // DrawTrendChart later replace these fields with new models rather than editing these
            // ones.
            waveModel = new PlotModel { Title = "Wave" };
            waveModel.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Time(ms)" });
            waveModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "Amplitude" });
            waveModel.TitleFontSize = 12;

            fftModel = new PlotModel { Title = "FFT" };
            fftModel.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Frequency(Hz)" });
            fftModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "Amplitude" });
            fftModel.TitleFontSize = 12;

            trendModel = new PlotModel { Title = "Trend" };
            trendModel.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Serial" }); // 横坐标：序号
            trendModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "m/s2" }); // 纵坐标：物理量
            trendModel.TitleFontSize = 12;

            // Wave is the start-up view, matching the initial value of currentPlotMode.
            plotView1.Model = waveModel;


            if (plotView1 != null)
            {
                plotView1.Model = waveModel;
            }
        }

        /// <summary>
        /// 初始化OxyPlot绘图控件
        /// </summary>
        private void InitPlot()
        {

            // 初始化图表模型
            var model = new PlotModel { Title = "Wave" };
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Time(ms)"
            };
            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = "Amplitude"
            };

            // 添加坐标轴
            model.Axes.Add(xAxis);
            model.Axes.Add(yAxis);

        }

        /// <summary>
        /// 初始化DataGridView布局和样式
        /// </summary>
        private void InitGrid()
        {
            // ===== FileList =====
            if (dgv_FileList != null)
            {
                // Without this the grid would make a column for every public PointData property,
                // including the lists; only the point-number column added below is wanted.
                dgv_FileList.AutoGenerateColumns = false;
                // Both grids only show data. Without a new-row line, adding to the bound lists
                // never makes the grid add an empty item of its own (Mono's grid throws there).
                dgv_FileList.AllowUserToAddRows = false;
                // A click on a point's cell selects its whole row, which Dgv_FileList_CellClick
                // reads.
                dgv_FileList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                // Removes any columns the designer may have created before the code-defined ones
                // are added.
                dgv_FileList.Columns.Clear();

                // DataPropertyName ties this column to the PointNum of each bound PointData.
                dgv_FileList.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "col_PointNo",
                    HeaderText = "Point",
                    DataPropertyName = "PointNum",
                    Width = 80,
                    ReadOnly = true
                });

                // Bound to a BindingList, so the Clear and Add calls made elsewhere update the
                // rows without resetting DataSource.
                dgv_FileList.DataSource = pointBindingList;
            }

            // ===== DataDetail =====
            if (dgv_DataDetail != null)
            {
                // Same setup for the detail grid: only the columns below, each bound by
                // DataPropertyName to a DataDetailRow property.
                dgv_DataDetail.AutoGenerateColumns = false;
                dgv_DataDetail.AllowUserToAddRows = false;
                dgv_DataDetail.Columns.Clear();

                // UpdateColumnHeaders and Dgv_DataDetail_CellFormatting look these columns up by
                // Name. Renaming one here breaks those lookups without any error, because one
                // checks for null and the other compares strings.
                dgv_DataDetail.Columns.AddRange(new DataGridViewColumn[]
                {
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_Index",
                        HeaderText = "Serial",
                        DataPropertyName = "Index",
                        Width =60
                    },
                     new DataGridViewTextBoxColumn
                    {
                        Name = "col_ValueA",
                        HeaderText = "Acc.(m/s²)",
                        DataPropertyName = "Value_A",
                        Width = 120,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "F6"
                        }
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_ValueV",
                        HeaderText = "Vel.(mm/s)",
                        DataPropertyName = "Value_V",
                        Width = 100,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "F6"
                        }
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_ValueD",
                        HeaderText = "Disp.(mm)",
                        DataPropertyName = "Value_D",
                        Width = 100,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "F7"
                        }
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_Alarm1",
                        HeaderText = "Alarm1",
                        DataPropertyName = "Alarm1",
                        Width = 80,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "F3"
                        }
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_Alarm2",
                        HeaderText = "Alarm2",
                        DataPropertyName = "Alarm2",
                        Width = 80,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "F3"
                        }
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_FreqBand",
                        HeaderText = "Band",
                        DataPropertyName = "FreqBand",
                        Width = 100
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_AlarmStat",
                        HeaderText = "Stat",
                        DataPropertyName = "Alarm_Stat",
                        Width = 100
                    },
                    new DataGridViewTextBoxColumn
                    {
                        Name = "col_Time",
                        HeaderText = "Time",
                        DataPropertyName = "Time",
                        Width = 150,
                        DefaultCellStyle = new DataGridViewCellStyle
                        {
                            Format = "yyyy-MM-dd HH:mm:ss"
                        }
                    }
                });

                // detailRows stays the data source for the whole life of the form; handlers refill
                // it instead of assigning a new list.
                dgv_DataDetail.DataSource = detailRows;
                // With ReadOnly set the cells cannot be edited, so the DataDetailRow objects,
                // which are the same objects held in allPointData, change only through code.
                dgv_DataDetail.ReadOnly = true;

                // CellFormatting adds units to the alarm cells and colours the main-parameter cell
                // each time a cell is painted.
                dgv_DataDetail.CellFormatting += Dgv_DataDetail_CellFormatting;
            }

            // Sets the value-column headers for the current isMetric, which needs the columns just
            // added.
            UpdateColumnHeaders();
        }

        /// <summary>
        /// 刷新串口列表
        /// </summary>
        private void RefreshSerialPort()
        {
            if (cbo_Serial != null)
            {
                // Clearing drops the previous choice. When any port exists the first one is
                // selected again, so a user who had picked another port must pick it again after
                // opening the list.
                cbo_Serial.Items.Clear();
                string[] ports = SerialPort.GetPortNames();
                cbo_Serial.Items.AddRange(ports);
                if (ports.Length > 0)
                {
                    cbo_Serial.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region 通信协议

        /// <summary>
        /// 通信流程 - 统一的数据帧构建、发送和接收机制
        /// 主要通信流程图如下
        /// ┌────────────────────────────────────┐
        /// │ 1. 连接测振仪                      │
        /// │                                    │
        /// │ [BuildFrame(连接命令)]             │
        /// │        v                          │
        /// │ [发送数据帧]                       │
        /// │        v                          │
        /// │ [等待测振仪响应（超时处理）]        │
        /// │        v                          │
        /// │ [成功则记录连接状态]               │
        /// └────────────────────────────────────┘
        /// 
        /// ┌────────────────────────────────────┐
        /// │ 2. 读取测值及波形                  │
        /// │                                    │
        /// │ （1）读取测值步骤：                 │
        /// │  - 读取测点表                      │
        /// │  - 读取测点信息                    │
        /// │  - 读取相应帧的测值                │
        /// │                                    │
        /// │ （2）读取波形步骤（同上）           │
        /// │                                    │
        /// │ （3）通用流程：                    │
        /// │  - [BuildFrame(命令+参数)]         │
        /// │  - [发送指令]                     │
        /// │  - [等待数据返回 or 超时处理]      │
        /// │  - [收到数据输出详情和波形]         │
        /// └────────────────────────────────────┘
        /// 
        /// ┌────────────────────────────────────┐
        /// │ 3. 发送数据帧（标准函数）           │
        /// │                                    │
        /// │  - [BuildFrame(命令+参数)]         │
        /// │  - [发送数据帧]                    │
        /// │  - [等待测振仪响应（超时处理）]       │
        /// │  - [收到正确帧，返回数据内容]        │
        /// └────────────────────────────────────┘
        /// </summary>

        /// <summary>
        /// 构建通信帧
        /// </summary>
        /// <param name="cmd">命令码</param>
        /// <param name="data">数据域（可为null）</param>
        /// <returns>构建好的数据帧</returns>
        private byte[] BuildFrame(byte cmd, byte[] data)
        {
            // Frame layout: HEAD, ADDR, cmd, data bytes, checksum low byte, checksum high byte,
            // TAIL. With no data a frame is six bytes; for example, CMD_FIRST_ASK gives F2 93 05
            // 98 00 F3, since 0x93 + 0x05 = 0x98.
            List<byte> frame = new List<byte>();

            frame.Add(HEAD);
            frame.Add(ADDR);
            frame.Add(cmd);

            if (data != null)
                frame.AddRange(data);

            // The checksum is the sum of ADDR, cmd and every data byte; HEAD and TAIL are left
            // out. It is summed in an int, and only its low 16 bits are sent, low byte first.
            int checksum = ADDR + cmd;
            if (data != null)
                foreach (byte b in data) checksum += b;

            frame.Add((byte)(checksum & 0xFF));
            frame.Add((byte)((checksum >> 8) & 0xFF));
            frame.Add(TAIL);

            return frame.ToArray();
        }

        /// <summary>
        /// 发送命令并等待响应
        /// </summary>
        /// <param name="cmd">命令码</param>
        /// <param name="data">数据域</param>
        /// <param name="expectedResp">期望的响应码</param>
        /// <param name="timeoutMs">超时时间(毫秒)</param>
        /// <returns>响应数据，超时返回null</returns>
        private async Task<byte[]> SendCommandAndWait(byte cmd, byte[] data, byte expectedResp, int timeoutMs)
        {
            // These fields and the event are shared with ProcessBufferData. Clearing them before
            // the write keeps a Set left over from an earlier frame from ending this wait at once.
            responseValid = false;
            lastResponseData = null;
            lastResponseCmd = 0;
            responseEvent.Reset();

            byte[] frame = BuildFrame(cmd, data);

            // Write runs on the caller's thread. The wait below runs on a thread-pool thread, so
            // the UI thread, which calls this from the button handlers, keeps painting and
            // handling input until the reply arrives or the timeout passes.
            serialPort.Write(frame, 0, frame.Length);

            // 等待响应或超时
            bool received = await Task.Run(() => responseEvent.WaitOne(timeoutMs));

            // All three must hold: the wait ended by a Set rather than the timeout, a frame passed
            // ProcessBufferData's checks, and its command is the expected reply. A reply with
            // another command returns null just like a timeout. If several frames were parsed
            // before this line runs, only the last one is seen.
            if (received && responseValid && lastResponseCmd == expectedResp)
            {
                return lastResponseData;
            }

            return null; // 超时或无效响应
        }

        /// <summary>
        /// 发送带点号参数的命令
        /// </summary>
        /// <param name="cmd">命令码</param>
        /// <param name="point">目标点</param>
        /// <param name="frameNo">帧号</param>
        private void SendPointCmd(byte cmd, byte point, byte frameNo)
        {
            byte[] data = new byte[] { point, frameNo };
            byte[] frame = BuildFrame(cmd, data);
            serialPort.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// 连接设备 - 测振仪-发送连接请求
        /// 流程：
        /// （1）创建第1帧数据帧，发送给测振仪
        /// （2）等待测振仪的返回帧(超时处理)
        /// （3）收到测振仪的正确帧反馈，返回给调用方
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ConnectDevice()
        {
            // Tries up to MAX_CONNECT_RETRY times. Each try waits up to TIMEOUT_NORMAL plus a 100
            // ms pause, so a silent port gives up after about 10 × 2.1 s = 21 s.
            int retry = 0;
            while (retry < MAX_CONNECT_RETRY)
            {
                // serialNumber 670 is 0x029E and is sent low byte first as 9E 02. The full request
                // is F2 93 01 9E 02 34 01 F3, with checksum 0x93 + 0x01 + 0x9E + 0x02 = 0x134.
                byte seqLow = (byte)(serialNumber & 0xFF);
                byte seqHigh = (byte)((serialNumber >> 8) & 0xFF);

                byte[] data = new byte[] { seqLow, seqHigh };

                byte[] resp = await SendCommandAndWait(CMD_CONNECT, data, RESP_CONNECT, TIMEOUT_NORMAL);

                // ProcessBufferData parses a RESP_CONNECT frame as eight bytes, which leaves
                // exactly two data bytes here.
                if (resp != null && resp.Length >= 2)
                {
                    // 检查序号是否匹配（或半匹配）
                    byte respSeqLow = resp[0];
                    byte respSeqHigh = resp[1];

                    // Each byte passes if it echoes the byte that was sent or equals the fixed
                    // value it is compared with. The low and high bytes are checked separately, so
                    // any mix of the two kinds of match counts as connected.
                    if (respSeqLow == 0xA4 || respSeqLow == seqLow)
                    {
                        if (respSeqHigh == 0x02 || respSeqHigh == seqHigh)
                        {
                            return true;
                        }
                    }
                }

                // 更新进度条
                UpdateProgress(retry + 1, MAX_CONNECT_RETRY);
                await Task.Delay(100);
                retry++;
            }

            return false;
        }

        /// <summary>
        /// 获取测点列表 - 测振仪-发送一帧首次设置对话帧查询
        /// （1）创建第5帧数据帧，发送给测振仪
        /// （2）等待测振仪的返回帧(超时处理)
        /// （3）收到测振仪的正确帧反馈，返回给调用方
        /// </summary>
        /// <returns>测点号列表</returns>
        private async Task<List<byte>> GetPointList()
        {
            // The point-list request carries no data. The reply's data is a count byte followed by
            // that many point numbers.
            byte[] resp = await SendCommandAndWait(CMD_FIRST_ASK, null, RESP_POINT_LIST, TIMEOUT_NORMAL);

            if (resp == null || resp.Length < 1)
                return new List<byte>();

            int count = resp[0];
            List<byte> points = new List<byte>();

            // The loop is bounded by both the count and the array, so a count larger than the
            // bytes received yields only the numbers present. For example, data 03 01 02 05 gives
            // points 1, 2 and 5.
            for (int i = 0; i < count && i < resp.Length - 1; i++)
            {
                points.Add(resp[i + 1]);
            }

            return points;
        }

        /// <summary>
        /// 获取测点信息 - 测振仪-发送一帧对话帧查询
        /// （1）创建第X帧数据帧，发送给测振仪
        /// （2）等待测振仪的返回帧(超时处理)
        /// （3）收到测振仪的正确帧反馈，返回给调用方
        /// </summary>
        /// <param name="pointNo">测点号</param>
        /// <returns>(取值组数, 波形组数)</returns>
        private async Task<(int valuesCount, int waveSegments)> GetPointConfig(byte pointNo)
        {
            // The reply's first data byte is not compared with pointNo; the second and third bytes
            // are used whatever point the meter reports.
            byte[] data = new byte[] { pointNo };
            byte[] resp = await SendCommandAndWait(CMD_POINT_ASK, data, RESP_POINT_INFO, TIMEOUT_NORMAL);

            if (resp != null && resp.Length >= 3)
            {
                // 第2字节为取值组数，第3字节为波形组数
                return (resp[1], resp[2]);
            }

            // (0, 0) covers timeouts and short replies alike. CollectPoint treats zero value
            // groups as a failed point.
            return (0, 0);
        }

        /// <summary>
        /// 获取测点值 - 测振仪-发送一帧对话帧查询
        /// （1）创建第X帧数据帧，发送给测振仪
        /// （2）等待测振仪的返回帧(超时处理)
        /// （3）收到测振仪的正确帧反馈，返回给调用方
        /// </summary>
        /// <param name="pointNo">测点号</param>
        /// <param name="frameNo">帧号</param>
        /// <returns>响应数据</returns>
        private async Task<byte[]> GetValueFrame(byte pointNo, byte frameNo)
        {
            // CollectPoint numbers frames from 1. The number comes from a byte-sized count, so it
            // never exceeds 255 and the cast cannot wrap.
            byte[] data = new byte[] { pointNo, frameNo };
            return await SendCommandAndWait(CMD_GET_VALUE, data, RESP_VALUE, TIMEOUT_NORMAL);
        }

        /// <summary>
        /// 获取波形数据 - 测振仪-发送一帧波形帧查询
        /// （1）创建第X帧数据帧，发送给测振仪
        /// （2）等待测振仪的返回帧(超时处理)
        /// （3）收到测振仪的正确帧反馈，返回给调用方
        /// </summary>
        /// <param name="pointNo">测点号</param>
        /// <param name="frameNo">帧号</param>
        /// <returns>响应数据</returns>
        private async Task<byte[]> GetWaveFrame(byte pointNo, byte frameNo)
        {
            // Same request shape as GetValueFrame but with the wave command. The reply data has
            // the same layout: two leading bytes, a length byte, then the payload.
            byte[] data = new byte[] { pointNo, frameNo };
            return await SendCommandAndWait(CMD_GET_WAVE, data, RESP_WAVE, TIMEOUT_WAVE);
        }
        #endregion

        #region 辅助函数

        /// <summary>
        /// 更新进度条
        /// </summary>
        /// <param name="current">当前进度值</param>
        /// <param name="total">总进度值</param>
        private void UpdateProgress(int current, int total)
        {
            // Invoke runs the update on the UI thread and blocks the caller until it is done. When
            // called from the UI thread, as the Load handlers do after each await, it runs inline.
            this.Invoke(new Action(() =>
            {
                if (progressBar1 != null && total > 0)
                {
                    // An integer percentage capped at 100; for example, current 3 of total 7 gives
                    // 300 / 7 = 42. A total of 0 leaves the bar as it is.
                    progressBar1.Value = Math.Min(100, (current * 100) / total);
                }
            }));
        }

        /// <summary>
        /// 更新状态标签
        /// </summary>
        /// <param name="message">状态信息</param>
        private void UpdateStatus(string message)
        {
            // Marshalled to the UI thread the same way as UpdateProgress, so background callers
            // can report status too.
            this.Invoke(new Action(() =>
            {
                if (statusLabel != null)
                {
                    statusLabel.Text = message;
                }
            }));
        }

        #endregion

        #region 事件触发

        /// <summary>
        /// 连接按钮点击事件 - 打开/关闭串口连接
        /// （1）检查串口是否已打开，如果已打开则关闭
        /// （2）如果未打开，检查是否选择了串口
        /// （3）尝试打开串口并连接设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_OpenClose_Click(object sender, EventArgs e)
        {
            // With the port open, the button acts as Disconnect: it closes the port and clears
            // isDeviceConnected, which Load checks.
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                btn_OpenClose.Text = "Connect";
                btn_OpenClose.BackColor = Color.Empty;
                isDeviceConnected = false;
                UpdateStatus("Disconnect");
            }
            else
            {
                // The combo box is filled only when its list is opened, so clicking Connect before
                // opening it ends here.
                if (cbo_Serial.SelectedItem == null)
                {
                    MessageBox.Show("Select Port");
                    return;
                }

                try
                {
                    // Open throws if the port is missing or already in use. The exception goes to
                    // the catch below, which resets the button.
                    serialPort.PortName = cbo_Serial.SelectedItem.ToString();
                    serialPort.Open();

                    btn_OpenClose.Text = "Connecting...";
                    btn_OpenClose.BackColor = Color.LightGray;
                    UpdateStatus("Connecting...");

                    // While the connect retries run, each await hands control back to the UI
                    // thread, which keeps painting; the button shows Connecting... meanwhile.
                    if (await ConnectDevice())
                    {
                        isDeviceConnected = true;
                        btn_OpenClose.Text = "Disconnect";
                        btn_OpenClose.BackColor = Color.LightGreen;
                        UpdateStatus("Connected");
                        MessageBox.Show("Connected！");
                    }
                    else
                    {
                        // After all retries fail the port is closed again, so the next click
                        // starts with a fresh Open.
                        serialPort.Close();
                        btn_OpenClose.Text = "Connect";
                        btn_OpenClose.BackColor = Color.Empty;
                        UpdateStatus("Connect Failed");
                        MessageBox.Show("Connect Failed");
                    }
                }
                catch (Exception)
                {
                    // Any exception from Open or from the connect sequence ends up here.
                    MessageBox.Show("Connect Failed: Keep-alive timeout reached!");
                    btn_OpenClose.Text = "Connect";
                    btn_OpenClose.BackColor = Color.Empty;
                    UpdateStatus("Connect Failed");
                }
            }
        }

        /// <summary>
        ///  "Load" 按钮点击事件 - 加载数据并绘制图表
        /// （1）清空当前数据和图表
        /// （2）连接设备并获取测点列表
        /// （3）对于每个测点，获取配置并采集数值和波形数据
        /// （4）将采集的数据保存到 allPointData 中，并更新显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_LoadData_Click(object sender, EventArgs e)
        {
            // Both checks are needed: the port may be open while the handshake in ConnectDevice
            // failed or has not finished.
            if (!serialPort.IsOpen)
            {
                MessageBox.Show("Connect");
                return;
            }
            if (!isDeviceConnected)
            {
                MessageBox.Show("Connect");
                return;
            }
            // The button stays disabled until the meter has been read, so a second Load cannot
            // send requests meanwhile.
            btn_LoadData.Enabled = false;
            // 1. 清空之前的数据和图表
            allPointData.Clear();
            // All collected data is dropped before the first request, so a Load that finds no
            // points leaves both grids empty.
            pointBindingList.Clear();
            detailRows.Clear();
            currentPoint = null;

            // 清空图表
            this.Invoke(new Action(() =>
            {
                if (waveModel != null) waveModel.Series.Clear();
                if (fftModel != null) fftModel.Series.Clear();
                if (plotView1 != null)
                {
                    plotView1.Model = waveModel;
                    plotView1.Refresh();
                }
            }));

            UpdateProgress(0, 100);

            // 2. 获取测点列表
            UpdateStatus("Get point list...");
            var points = await GetPointList();

            // An empty list means either a timeout or a meter with no points. The button is
            // re-enabled on this path too, because the end of the handler is not reached.
            if (points.Count == 0)
            {
                this.Invoke(new Action(() =>
                {
                    MessageBox.Show("No Point");
                }));
                UpdateStatus("No Point");
                btn_LoadData.Enabled = true;
                return;
            }

            UpdateStatus($"{points.Count} Points，Begin Collecting...");

            int successCount = 0;
            // 3. 循环采集每个测点
            for (int i = 0; i < points.Count; i++)
            {
                // The detail grid is cleared for each point, so during collection it shows only
                // the rows CollectPoint adds for the point in progress.
                detailRows.Clear();

                byte pointNo = points[i];

                UpdateStatus($"Collecting {pointNo}...");
                // CollectPoint's per-frame progress soon overwrites this bar position for the
                // current point.
                UpdateProgress(i, points.Count);

                // 采集单个测点
                bool success = await CollectPoint(pointNo);

                if (success)
                {
                    successCount++;
                    UpdateStatus($"{pointNo} Finished ({successCount}/{points.Count})");
                }
                else
                {
                    UpdateStatus($"Point {pointNo} Failed ");
                }
            }

            UpdateProgress(100, 100);
            btn_LoadData.Enabled = true;

            // 4. 采集完成
            this.Invoke(new Action(() =>
            {
                UpdateStatus($"Fineshed！ {successCount}/{points.Count} Point");

                MessageBox.Show($"Fineshed！\n Success: {successCount} Point\n Fail: {points.Count - successCount} Point");

                // 绘制第一个成功点的图表
                if (pointBindingList.Count > 0 && dgv_FileList != null)
                {
                    // 选中第一行
                    dgv_FileList.ClearSelection();
                    // Selecting a row from code does not raise CellClick, so the detail rows and
                    // charts for that point are set up explicitly below.
                    dgv_FileList.Rows[0].Selected = true;
                    currentPoint = pointBindingList[0];
                    UpdateColumnHeaders();

                    // Replaces the rows of the last collected point, which the grid still shows,
                    // with those of the selected point.
                    detailRows.Clear();
                    foreach (var row in currentPoint.DataRow)
                    {
                        detailRows.Add(row);
                    }

                    // 在界面线程绘制图表
                    DoWaveAndFFT(currentPoint);
                }
            }));
        }

        /// <summary>
        /// 采集单个测点数据
        /// </summary>
        /// <param name="pointNo">测点号</param>
        /// <returns>采集是否成功</returns>
        private async Task<bool> CollectPoint(byte pointNo)
        {
            // For each point: read its configuration, request value frames 1 to valuesCount,
            // request wave frames 1 to waveSegments, then store the point, rebind the list and
            // draw it. Returns false for a point with no value groups or no decoded records, and
            // for any exception along the way.
            try
            {
                // 获取测点配置
                var (valuesCount, waveSegments) = await GetPointConfig(pointNo);

                // Zero covers both a timeout in GetPointConfig and a point that reports no value
                // groups.
                if (valuesCount == 0)
                {
                    return false;
                }

                // 缓存当前测点的vcnt和fcnt
                // The wave loop below runs up to fcnt, and the value progress divides by vcnt.
                vcnt = valuesCount;
                fcnt = waveSegments;

                // 创建PointData对象
                PointData pointData = new PointData
                {
                    PointNum = pointNo,
                    ValueNum = 0  // 先设为0，后面会更新
                };

                pointData.DataRow.Clear();
                pointData.WaveList.Clear();

                // 采集数值数据
                int collectedValues = 0;
                // Frames 1 to valuesCount are requested in order. A missing or short frame is
                // skipped without a retry, and later frames still follow.
                for (int frame = 1; frame <= valuesCount; frame++)
                {
                    // 读取每一帧数值
                    byte[] valueResp = await GetValueFrame(pointNo, (byte)frame);
                    // The reply data is two leading bytes, the length byte, then frameLen payload
                    // bytes. Fewer than four bytes means there is no payload, and such frames are
                    // skipped without a retry.
                    if (valueResp == null || valueResp.Length < 4)
                        continue;

                    // 解析帧长度
                    int frameLen = valueResp[2];
                    // ProcessBufferData sizes the data from the same length byte, so a reply
                    // normally holds exactly 3 + frameLen bytes and this check passes.
                    if (valueResp.Length < 3 + frameLen)
                        continue;

                    // 计算本帧数据条数
                    int groupsInFrame = frameLen / 28;

                    // 读取每条数据
                    for (int g = 0; g < groupsInFrame; g++)
                    {
                        // ========== 存储原始字节 ==========
                        byte[] rawData = new byte[28];
                        // Record g starts at data offset 3 + 28·g, so record 2 spans offsets 59 to
                        // 86.
                        Array.Copy(valueResp, 3 + g * 28, rawData, 0, 28);
                        // The undecoded record is kept because SaveDataToBin writes these bytes
                        // and LoadDataFromBin decodes them again.
                        pointData.RawValueBytes.Add(rawData);

                        // 解码显示用
                        var row = DecodeFrame(rawData);
                        // DecodeFrame returns null only for arrays shorter than 28 bytes, so every
                        // record copied here yields a row.
                        if (row != null)
                        {
                            // Index is 1-based across the whole point and continues from frame to
                            // frame: after 8 records in frame 1, the first record of frame 2 gets
                            // 9.
                            row.Index = pointData.DataRow.Count + 1;
                            pointData.DataRow.Add(row);
                            collectedValues++;

                            // The await above resumed on the UI thread, so this Invoke runs inline
                            // and adds each row to the grid as soon as it is decoded.
                            this.Invoke(new Action(() =>
                            {
                                detailRows.Add(row);
                                if (dgv_DataDetail != null && dgv_DataDetail.Rows.Count > 0)
                                {
                                    // Scrolling to the last row keeps the newest record in view
                                    // during collection.
                                    int lastResultRow = dgv_DataDetail.Rows.Count - 1;
                                    dgv_DataDetail.FirstDisplayedScrollingRowIndex = lastResultRow;
                                }
                            }));
                        }
                    }

                    // 更新总取值数量
                    pointData.ValueNum = (byte)collectedValues;

                    // 更新进度条
                    UpdateProgress(frame, vcnt);
                }

                // Without any decoded records the wave frames are not requested and the point is
                // not stored.
                if (pointData.DataRow.Count == 0)
                {
                    return false;
                }

                // ========== 采集波形数据 ==========
                // 读取波形数据
                for (int frame = 1; frame <= fcnt; frame++)
                {
                    byte[] waveResp = await GetWaveFrame(pointNo, (byte)frame);

                    // A missing or empty wave frame gets one retry. If the retry also times out,
                    // the frame is skipped and later frames are still requested.
                    if (waveResp == null || waveResp.Length < 4)
                    {
                        waveResp = await GetWaveFrame(pointNo, (byte)frame);

                        if (waveResp == null)
                            continue;
                    }

                    // Any non-null reply has at least three bytes, because ProcessBufferData keeps
                    // the two leading bytes and the length byte, so index 2 is always present.
                    int frameLen = waveResp[2];
                    if (waveResp.Length < 3 + frameLen)
                        continue;

                    // Only the payload is stored, without the leading bytes and the length.
                    // WaveList[0], which is frame 1, is the header block that DoWaveAndFFT reads
                    // the unit and rate codes from; frames 2 onward carry the samples.
                    byte[] waveData = new byte[frameLen];

                    Array.Copy(waveResp, 3, waveData, 0, frameLen);
                    pointData.WaveList.Add(waveData);

                    // 更新进度条，表示正在采集波形
                    UpdateProgress(frame, fcnt);
                }

                // 保存数据
                if (allPointData.ContainsKey(pointNo))
                {
                    allPointData[pointNo] = pointData;
                }
                else
                {
                    allPointData.Add(pointNo, pointData);
                }

                // The whole list is rebuilt and sorted after every point, so the point grid shows
                // finished points in ascending order while collection goes on.
                this.Invoke(new Action(() =>
                {
                    // 刷新到绑定列表
                    pointBindingList.Clear();
                    foreach (var p in allPointData.Values.OrderBy(x => x.PointNum))
                    {
                        pointBindingList.Add(p);
                    }
                }));

                // 在界面线程绘制图表
                this.Invoke(new Action(() =>
                {
                    // The charts and the plot view belong to the UI thread, so this point is
                    // drawn there before the next point is collected.
                    DoWaveAndFFT(pointData);
                }));
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 绘制波形和FFT
        /// </summary>
        /// <param name="pointData">当前点数据</param>
        private void DoWaveAndFFT(PointData pointData)
        {
            // At least two frames are needed: the first holds the header bytes, and only later
            // frames hold samples.
            if (pointData == null || pointData.WaveList == null || pointData.WaveList.Count < 2)
                return;

            // 1. 从WaveList提取时域原始数据
            List<double> rawSamples = new List<double>();

            byte[] firstWaveFrame = pointData.WaveList[0];
            // Byte 13 of the first frame selects the physical quantity (0, 1 or 2), and byte 14
            // holds the sampling-rate code.
            int physicalUnit = firstWaveFrame[13];   // 取物理量单位
            int samplingRateCode = firstWaveFrame[14]; // 取采样率编码


            // Sets the static SamplingRate, which the rest of the form shares. Code 1 gives 1250
            // Hz; code 3 and any code above it give 25000 Hz.
            switch (samplingRateCode)
            {
                case 0: SamplingRate = 500; break;
                case 1: SamplingRate = 1250; break;
                case 2: SamplingRate = 2500; break;
                case 3: SamplingRate = 25000; break;
                default: SamplingRate = 25000; break;
            }

            // Collects at most 2048 samples from frames 1 onward. Each byte pair is a
            // little-endian signed 16-bit value divided by 9.8; for example, bytes 10 FF form
            // 0xFF10 = -240, which gives about -24.49. An odd trailing byte in a frame is skipped,
            // and null frames are passed over.
            for (int i = 1; i < pointData.WaveList.Count && rawSamples.Count < 2048; i++)
            {
                byte[] frame = pointData.WaveList[i];

                if (frame != null)
                {
                    for (int j = 0; j < frame.Length - 1 && rawSamples.Count < 2048; j += 2)
                    {
                        double sample = (short)(frame[j] | (frame[j + 1] << 8)) / 9.8;
                        rawSamples.Add(sample);
                    }
                }
            }

            // If every sample frame holds fewer than two bytes, the list stays empty; then neither
            // chart is rebuilt and the previous models remain.
            if (rawSamples.Count == 0) return;

            // 根据公英制转换时域数据
            List<double> waveSamples = rawSamples;

            // In imperial mode each sample is scaled by the factor for the quantity in byte 13,
            // and a code outside 0 to 2 keeps factor 1. For example, 10 on a velocity wave becomes
            // 10 × 0.0393701 ≈ 0.394.
            if (!isMetric)
            {
                waveSamples = new List<double>();
                double conversionFactor = 1.0;

                switch (physicalUnit)
                {
                    case 0:
                        conversionFactor = MPS2_TO_G;
                        break;
                    case 1:
                        conversionFactor = MMS_TO_IPS;
                        break;
                    case 2:
                        conversionFactor = MM_TO_MIL;
                        break;
                }

                foreach (double rawSample in rawSamples)
                {
                    waveSamples.Add(rawSample * conversionFactor);
                }
            }

            // 3. 绘制波形图
            DrawWaveform(pointData, waveSamples, SamplingRate, physicalUnit);

            // 4. 绘制FFT图
            if (rawSamples.Count >= 64)
            {
                // 取前2048个点
                double[] fftData = new double[2048];
                Array.Copy(waveSamples.ToArray(), fftData,
                          Math.Min(waveSamples.Count, 2048));

                // 用 2048 个点计算（补零到 2048）
                FFTAnalyzer analyzer = new FFTAnalyzer(2048, SamplingRate);

                // The converted samples are transformed, so the spectrum amplitudes are in the
                // same unit as the wave plot.
                var (freq, amps) = analyzer.ComputeSpectrum(fftData);

                // 绘制频谱
                DrawSpectrum(pointData,freq, amps, SamplingRate,physicalUnit);

            }
        }

        /// <summary>
        /// 绘制波形图
        /// </summary>
        /// <param name="pointData">测点数据</param>
        /// <param name="samples">样本数据</param>
        /// <param name="samplingRate">采样率</param>
        /// <param name="para">参数类型：0-加速度 1-速度 2-位移</param>
        private void DrawWaveform(PointData pointData, List<double> samples, double samplingRate, int para)
        {
            // Builds a new model on each call and stores it in waveModel. It goes on screen only
            // in Wave mode; otherwise it waits until the Wave button is pressed.
            if (pointData == null)
                return;

            if (samples == null || samples.Count == 0)
                return;

            PlotModel model = new PlotModel { Title = "Wave" };

            // 根据参数类型和公英制设置坐标轴标题
            string unit = GetPhysicalUnit(para, isMetric);

            // 坐标轴
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Time (ms)",
                LabelFormatter = x => x.ToString("F0")
            });
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = unit,
            });

            // 创建LineSeries（只保留主系列，确保只有一个）
            var series = new LineSeries
            {
                Color = OxyColors.Blue,
                StrokeThickness = 1
            };

            // 添加数据点（只添加主系列数据）
            for (int i = 0; i < samples.Count; i++)
            {
                // x is the time in ms, i × 1000 / rate. At 25000 Hz sample 2047 sits at 81.88 ms;
                // at 500 Hz it sits at 4094 ms.
                double time = i * 1000.0 / samplingRate;
                series.Points.Add(new DataPoint(time, samples[i]));
            }

            model.Series.Add(series);
            waveModel = model;

            // 如果当前模式是Wave，切换显示
            if (currentPlotMode == "Wave")
            {
                plotView1.Model = waveModel;
            }
        }

        /// <summary>
        /// 绘制频谱
        /// </summary>
        private void DrawSpectrum(PointData pointData,double[] freq, double[] amps, double samplingRate,int para)
        {
            // Returns while no point is selected. During Load, btn_LoadData_Click sets
            // currentPoint to null, so spectra are built only once that handler selects the first
            // point and calls DoWaveAndFFT again.
            if (currentPoint == null)
                return;

            PlotModel model = new PlotModel { Title = "FFT" };

            // 根据参数类型和公英制设置坐标轴标题
            string unit = GetPhysicalUnit(para, isMetric);

            // 坐标轴
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Freq. (Hz)",
                LabelFormatter = x => x.ToString("F0"),
            });
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = unit,
            });

            // 创建LineSeries（只保留主系列，确保只有一个）
            var series = new LineSeries
            {
                Color = OxyColors.Blue,
                StrokeThickness = 1
            };

            // freq and amps come from one ComputeSpectrum call and have the same length, half the
            // FFT size.
            for (int i = 0; i < freq.Length; i++)
            {
                series.Points.Add(new DataPoint(freq[i], amps[i]));
            }

            model.Series.Add(series);
            fftModel = model;

            // 如果当前模式是FFT，切换显示
            if (currentPlotMode == "FFT")
            {
                plotView1.Model = fftModel;
            }
        }

        /// <summary>
        /// 获取物理量单位（公英制）
        /// </summary>
        /// <param name="para">参数类型：0-加速度 1-速度 2-位移</param>
        /// <param name="metric">是否为公制</param>
        /// <returns>单位字符串</returns>
        private static string GetPhysicalUnit(int para, bool metric)
        {
            // Static so that the nested DataExporter can call it without a Form1 instance. Any
            // code other than 0, 1 or 2 gets an empty label.
            if (metric)
            {
                switch (para)
                {
                    case 0:
                        return "Acc. (m/s²)";      // 加速度：m/s²（标准单位）
                    case 1:
                        return "Vel. (mm/s)";     // 速度：mm/s（标准单位）
                    case 2:
                        return "Disp. (mm)";       // 位移：mm（公制）
                    default:
                        return "";
                }
            }
            else
            {
                switch (para)
                {
                    case 0:
                        return "Acc. (g)";           // 加速度：g（公制转换单位）
                    case 1:
                        return "Vel. (in/s)";        // 速度：in/s（英制）
                    case 2:
                        return "Disp. (mil)";        // 位移：mil（英制，1mil = 0.001 inch）
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// 获取物理量单位缩写（用于数据显示等场景）
        /// </summary>
        /// <param name="para">参数类型：0-加速度 1-速度 2-位移</param>
        /// <param name="metric">是否为公制</param>
        /// <returns>单位缩写</returns>
        private string GetPhysicalUnitAbbr(int para, bool metric)
        {
            if (metric)
            {
                switch (para)
                {
                    case 0:
                        return "m/s²";
                    case 1:
                        return "mm/s";
                    case 2:
                        return "mm";
                    default:
                        return "";
                }
            }
            else
            {
                switch (para)
                {
                    case 0:
                        return "g";
                    case 1:
                        return "in/s";
                    case 2:
                        return "mil";
                    default:
                        return "";
                }
            }
        }

        #endregion

        #region 图表绘制

        /// <summary>
        /// 提取加速度样本数据
        /// </summary>
        /// <param name="pointData">点数据</param>
        /// <returns>加速度样本列表</returns>
        private List<double> ExtractAccelerationSamples(PointData pointData)
        {
            List<double> samples = new List<double>();

            const double MAX_UNIT = 0.00030517578125;      // 10 / 32768
            const double MAX_PHYS = 10 * G_TO_MPS2;     // 10g = 98.067 m/s²
            double scale = MAX_UNIT * MAX_PHYS;

            for (int i = 1; i < pointData.WaveList.Count && samples.Count < 2048; i++)
            {
                byte[] frame = pointData.WaveList[i];

                for (int j = 0; j < frame.Length - 1 && samples.Count < 2048; j += 2)
                {
                    short raw = (short)(frame[j] | (frame[j + 1] << 8));
                    double value = raw * scale;
                    samples.Add(value);
                }
            }

            return samples;
        }

        /// <summary>
        /// 将设备返回的4字节数据按协议逆置换后，转换为C#的32位浮点数
        /// </summary>
        /// <param name="raw4Bytes">设备返回的4字节序列（文本中的字节顺序）</param>
        /// <returns>解码后的float值</returns>
        private float ParseDeviceFloat(byte[] raw4Bytes)
        {
            // 参数校验：确保传入的是4字节数组
            if (raw4Bytes == null || raw4Bytes.Length != 4)
                return 0f;

            // 步骤1：按协议描述的逆置换顺序构建临时字节数组
            byte[] correctedBytes = new byte[4]
            {
                raw4Bytes[1],  // 第一字节 = 原始第2字节
                raw4Bytes[0],  // 第二字节 = 原始第1字节
                raw4Bytes[3],  // 第三字节 = 原始第4字节
                raw4Bytes[2]   // 第四字节 = 原始第3字节
            };

            // 步骤2：适配系统字节序（C#的BitConverter默认按小端序解析）
            // 如果系统是小端序，需要反转字节数组以匹配BitConverter的解析逻辑
            if (BitConverter.IsLittleEndian)
            {
                // Together with the swap above, this reads the device float as big-endian IEEE 754
                // bytes b1 b0 b3 b2 of the four it sent. For example, raw 80 3F 00 00 becomes 3F
                // 80 00 00, is reversed here to 00 00 80 3F, and ToSingle reads 0x3F800000 = 1.0.
                // An array of the wrong length returns 0, which cannot be told apart from a real
                // zero.
                Array.Reverse(correctedBytes);
            }

            // 步骤3：转换为单精度浮点数并返回
            return BitConverter.ToSingle(correctedBytes, 0);
        }

        /// <summary>
        /// 解析数据帧中的时间字节
        /// </summary>
        /// <param name="rawData">原始数据帧</param>
        /// <returns>解析后的时间，无效时返回当前时间</returns>
        DateTime ParseDeviceTime(byte[] rawData)
        {
            // Requires 23 bytes, although only bytes 12 to 16 are read here. The units digits sit
            // in the nibbles of bytes 12 to 14, and the tens digits in bit fields of bytes 15 and
            // 16.
            if (rawData == null || rawData.Length < 23)
                return DateTime.Now;

            byte b12 = rawData[12];
            byte b13 = rawData[13];
            byte b14 = rawData[14];
            byte b15 = rawData[15];
            byte b16 = rawData[16];

            // Example: b12 = 0x64 and b15 = 0xAD give seconds 5 × 10 + 6 = 56 and minutes 3 × 10 +
            // 4 = 34. With b13 = 0x25, hours are 1 × 10 + 2 = 12, and the units digit of the day
            // is 5.
            int sec = (((b15 >> 5) & 0x07) * 10) + ((b12 >> 4) & 0x0F);
            int min = (((b15 >> 2) & 0x07) * 10) + (b12 & 0x0F);
            int hour = ((b15 & 0x03) * 10) + ((b13 >> 4) & 0x0F);
            int day = (((b16 >> 6) & 0x03) * 10) + (b13 & 0x0F);
            int month = (((b16 >> 5) & 0x01) * 10) + ((b14 >> 4) & 0x0F);
            // The two year digits are added to 2000. The tens field has four bits, so a raw year
            // can reach 2165, and the range check below catches that.
            int year = 2000 + ((((b16 >> 1) & 0x0F) * 10) + (b14 & 0x0F));

            // Short-circuit order matters: DaysInMonth throws for a month outside 1 to 12, so the
            // month is checked before DaysInMonth is called. Any field out of range gives the time
            // of decoding instead of the record's time.
            if (year < 2000 || year > 2099 ||
                month < 1 || month > 12 ||
                day < 1 || day > DateTime.DaysInMonth(year, month) ||
                hour < 0 || hour > 23 ||
                min < 0 || min > 59 ||
                sec < 0 || sec > 59)
            {
                return DateTime.Now;
            }

            return new DateTime(year, month, day, hour, min, sec);
        }

        /// <summary>
        /// 解析数据帧
        /// (28字节标准帧格式)
        /// </summary>
        /// <param name="rawData">原始数据帧</param>
        /// <returns>解析后的数据详情行</returns>
        private DataDetailRow DecodeFrame(byte[] rawData)
        {
            // Record layout read here: acceleration, velocity and displacement floats at offsets
            // 0, 4 and 8, the time in bytes 12 to 16, status bits in byte 19, and alarm levels at
            // offsets 20 and 24. Bytes 17 and 18 are not read.
            if (rawData.Length < 28) return null;

            // 解析原始数据
            var value_a = ParseDeviceFloat(new byte[] { rawData[0], rawData[1], rawData[2], rawData[3] });
            var value_v = ParseDeviceFloat(new byte[] { rawData[4], rawData[5], rawData[6], rawData[7] });
            var value_d = ParseDeviceFloat(new byte[] { rawData[8], rawData[9], rawData[10], rawData[11] });

            var alarm1 = ParseDeviceFloat(new byte[] { rawData[20], rawData[21], rawData[22], rawData[23] });
            var alarm2 = ParseDeviceFloat(new byte[] { rawData[24], rawData[25], rawData[26], rawData[27] });

            // 解析时间
            var time = ParseDeviceTime(rawData);

            // Byte 19 holds bits 7–6 for the main parameter, bits 5–4 for the band and bits 3–2
            // for the alarm state. For example, 0x64 gives para 1 (velocity), band 2 (10-1KHz) and
            // alarm 1 (Alarm1).
            byte b19 = rawData[19];
            int para = (b19 >> 6) & 0x03;
            int bandCode = (b19 >> 4) & 0x03;
            int alarmCode = (b19 >> 2) & 0x03;

            // 解析工况
            string band;
            switch (bandCode)
            {
                case 0: band = "10-200Hz"; break;
                case 1: band = "10-500Hz"; break;
                case 2: band = "10-1KHz"; break;
                case 3: band = "10-10kHz"; break;
                default: band = "10-10kHz"; break;
            }

            String alarm_stat;
            // Code 3 has no named state and shows as blanks.
            switch (alarmCode)
            {
                case 0: alarm_stat = "OK"; break;
                case 1: alarm_stat = "Alarm1"; break;
                case 2: alarm_stat = "Alarm2"; break;
                default: alarm_stat = "   "; break;
            }

            // Original_* keep the decoded metric values, and ConvertUnits derives Value_* and the
            // alarms from them in the units isMetric chooses at the moment.
            var row = new DataDetailRow
            {
                Index = 0, // 稍后设置
                Para = para,
                Original_A = value_a,
                Original_V = value_v,
                Original_D = value_d,
                Original_Alarm1 = alarm1,
                Original_Alarm2 = alarm2,
                Value_A = value_a, // 默认公制
                Value_V = value_v,
                Value_D = value_d,
                Alarm1 = alarm1,
                Alarm2 = alarm2,
                FreqBand = band,
                Alarm_Stat = alarm_stat,
                Time = time,
            };
            // Converting at decode time makes a new row match the units already on screen; this
            // includes rows decoded from a loaded file.
            row.ConvertUnits(isMetric);
            return row;
        }

        /// <summary>
        /// 更新列标题
        /// </summary>
        private void UpdateColumnHeaders()
        {
            // ① 安全检查：确保DataGridView已初始化
            if (dgv_DataDetail.Columns["col_ValueA"] != null)
            {
                // Only the three value columns carry a unit in the header. The alarm cells get
                // theirs from Dgv_DataDetail_CellFormatting, because their unit depends on each
                // row's Para.
                dgv_DataDetail.Columns["col_ValueA"].HeaderText =
                    isMetric ? "Acc.(m/s²)" : "Acc.(g)";
            }

            if (dgv_DataDetail.Columns["col_ValueV"] != null)
            {
                dgv_DataDetail.Columns["col_ValueV"].HeaderText =
                    isMetric ? "Vel.(mm/s)" : "Vel.(in/s)";
            }

            if (dgv_DataDetail.Columns["col_ValueD"] != null)
            {
                dgv_DataDetail.Columns["col_ValueD"].HeaderText =
                    isMetric ? "Disp.(mm)" : "Disp.(mil)";
            }

            // ② 预警值列标题保持不变（已经包含单位）
            // 预警值（Alarm1/Alarm2）的单位与取值数据单位一致
        }

        /// <summary>
        /// 获取预警值单位
        /// </summary>
        private string GetWarningUnit(int para, bool metric)
        {
            // Unit text for a row's alarm levels, chosen by its Para; a Para of 3 gives no unit.
            if (metric)
            {
                switch (para)
                {
                    case 0: return "m/s²";
                    case 1: return "mm/s";
                    case 2: return "mm";
                    default: return "";
                }
            }
            else
            {
                switch (para)
                {
                    case 0: return "g";
                    case 1: return "in/s";
                    case 2: return "mil";
                    default: return "";
                }
            }
        }

        #endregion

        #region 接收数据处理

        /// <summary>
        /// 接收到串口数据
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Reads whatever is waiting, appends it to the ring buffer and then parses complete
            // frames. Any exception, such as the port closing between the check and the read, is
            // swallowed so the receive path keeps running.
            try
            {
                // 读取可用字节
                int bytesAvailable = serialPort.BytesToRead;
                // The Mono reader calls in every 10 ms whether or not bytes have arrived, so an
                // empty read just returns.
                if (bytesAvailable <= 0)
                {
                    return;
                }

                byte[] readBuffer = new byte[bytesAvailable];
                serialPort.Read(readBuffer, 0, bytesAvailable);

                // 把数据写入环形缓冲区
                lock (bufferLock)
                {
                    foreach (byte b in readBuffer)
                    {
                        // When the buffer is full, the oldest unparsed byte is dropped to make
                        // room: with 409599 bytes held, one more byte moves the tail forward by
                        // one.
                        int nextHead = (bufferHead + 1) % ringBuffer.Length;

                        // 检查是否即将覆盖未处理的数据
                        if (nextHead == bufferTail)
                        {
                            // 缓冲区快满了，移动tail指针
                            bufferTail = (bufferTail + 1) % ringBuffer.Length;
                        }

                        ringBuffer[bufferHead] = b;
                        bufferHead = nextHead;
                    }
                }

                // 处理缓冲区中的完整帧
                ProcessBufferData();
            }
            catch (Exception)
            {
                // 静默处理异常，避免中断接收
            }
        }

        /// <summary>
        /// 从缓冲区查找有效的通信帧并解析
        /// </summary>
        private void ProcessBufferData()
        {
            // Parses as many complete frames as the buffer holds. Each accepted frame overwrites
            // the shared response fields and sets responseEvent. The method returns when no start
            // marker is found or the next frame is incomplete, leaving the rest for the next call.
            lock (bufferLock)
            {
                while (true)
                {
                    int startPos = -1;
                    int available = (bufferHead - bufferTail + BufferSize) % BufferSize;

                    // 在缓冲区查找帧起始位置（0xF2 0x93）
                    for (int i = 0; i < available - 1; i++)
                    {
                        int pos1 = (bufferTail + i) % BufferSize;
                        int pos2 = (pos1 + 1) % BufferSize;

                        // The start marker is HEAD followed by ADDR.
                        // Bytes before the match stay in the buffer for now. They are removed only
                        // when tail is moved past an accepted frame or a rejected start.
                        if (ringBuffer[pos1] == HEAD && ringBuffer[pos2] == ADDR)
                        {
                            startPos = pos1;
                            break;
                        }
                    }

                    // 帧找不到，等待数据
                    if (startPos == -1)
                    {
                        return;
                    }

                    // 检查剩余数据是否足够解析帧头
                    int remaining = (bufferHead - startPos + BufferSize) % BufferSize;

                    if (remaining < 3)
                    {
                        // 帧头数据尚未完全到达
                        return;
                    }

                    // 读取命令码
                    int posCmd = (startPos + 2) % BufferSize;
                    byte cmd = ringBuffer[posCmd];

                    // 计算该帧的预期长度
                    int expectedLen = 0;
                    bool frameComplete = false;

                    // Fixed-length replies: eight bytes for a connect reply (two data bytes) and
                    // nine for point info (three data bytes), each with three header bytes, two
                    // checksum bytes and the tail.
                    if (cmd == RESP_CONNECT)
                    {
                        expectedLen = 8;
                        frameComplete = (remaining >= expectedLen);
                    }
                    else if (cmd == RESP_POINT_INFO)
                    {
                        expectedLen = 9;
                        frameComplete = (remaining >= expectedLen);
                    }
                    else if (cmd == RESP_POINT_LIST)
                    {
                        // 需要读取长度字段
                        if (remaining < 4)
                        {
                            return;
                        }

                        int posLen = (startPos + 3) % BufferSize;
                        byte pointCount = ringBuffer[posLen];

                        // 完整长度: 帧头3 + 个数1 + 测点号 + 校验2 + 帧尾1
                        expectedLen = 4 + pointCount + 2 + 1;
                        frameComplete = (remaining >= expectedLen) && (expectedLen <= 1024);
                    }
                    else if (cmd == RESP_VALUE || cmd == RESP_WAVE)
                    {
                        // RESP_VALUE 或 RESP_WAVE
                        if (remaining < 6)
                        {
                            return;
                        }

                        int posLen = (startPos + 5) % BufferSize;
                        byte frameLen = ringBuffer[posLen];

                        // The length byte is at offset 5, after the header and the two leading
                        // data bytes; frameLen 224 gives 6 + 224 + 3 = 233 bytes. frameLen is a
                        // byte, so the 4096 limit is never reached.
                        expectedLen = 6 + frameLen + 2 + 1;
                        frameComplete = (remaining >= expectedLen) && (expectedLen <= 4096);
                    }
                    else
                    {
                        // 未知命令码，跳过这个字节，继续找下一个帧
                        bufferTail = (startPos + 1) % BufferSize;
                        continue;
                    }

                    // 检查是否收到完整的帧
                    if (!frameComplete)
                    {
                        // 完整帧还没到达，等待更多数据
                        return;
                    }

                    // 提取完整帧
                    byte[] completeFrame = new byte[expectedLen];
                    for (int i = 0; i < expectedLen; i++)
                    {
                        int pos = (startPos + i) % BufferSize;
                        completeFrame[i] = ringBuffer[pos];
                    }

                    // 验证帧尾
                    if (completeFrame[expectedLen - 1] != TAIL)
                    {
                        // 帧格式不对，跳过这个帧头
                        bufferTail = (startPos + 1) % BufferSize;
                        continue;
                    }

                    // 解析帧数据段（第4~N字节）

                    int dataStart = 3; //从索引3开始才是真正的数据
                    // The data is everything between the command byte and the two checksum bytes,
                    // expectedLen - 6 bytes. A connect reply gives 2 bytes, and a value reply with
                    // frameLen 224 gives 227.
                    int dataLength = expectedLen - 3 - dataStart; // 总长度-校验与帧尾3-起始位置
                    byte[] frameData = new byte[dataLength];
                    Array.Copy(completeFrame, dataStart, frameData, 0, dataLength);

                    // 设置响应有效标志
                    responseValid = true;
                    lastResponseCmd = cmd;
                    lastResponseData = frameData;

                    // 通知等待线程
                    responseEvent.Set();

                    // 从缓冲区移除已处理的帧
                    bufferTail = (startPos + expectedLen) % BufferSize;
                }
            }
        }

        #endregion

        #region UI显示相关
        /// <summary>
        /// 点击测点列表行，显示该测点数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dgv_FileList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // 防止点击表头导致的异常
            if (dgv_FileList?.SelectedRows == null || dgv_FileList.SelectedRows.Count == 0)
            {
                return;
            }

            var selectedRow = dgv_FileList.SelectedRows[0];
            // DataBoundItem is the PointData in pointBindingList behind the row; it is null for a
            // row not bound to an item.
            currentPoint = selectedRow.DataBoundItem as PointData;

            if (currentPoint == null)
            {
                return;
            }

            // 只清空并重新添加数据，不要重置分配的DataSource
            detailRows.Clear();

            // These are the same row objects that allPointData holds, not copies, so later unit
            // conversions show up in the grid directly.
            foreach (var row in currentPoint.DataRow)
            {
                detailRows.Add(row);
            }

            // 趋势图状态恢复
            if (plotView1.Model == trendModel)
            {
                DrawTrendChart(0);
                plotView1.Refresh();
            }

            // 在界面线程绘制图表
            if (currentPoint != null)
            {
                // The charts are drawn here, on the UI thread, before the handler returns.
                DoWaveAndFFT(currentPoint);
            }
        }

        /// <summary>
        /// 点击"Trend"按钮 - 切换到趋势图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Trend_Click(object sender, EventArgs e)
        {
            // The index advances before drawing, so the first press after start-up shows velocity,
            // then displacement, then acceleration again.
            if (currentPoint == null) return;

            // 切换显示的物理参数
            trendPhysicalIndex = (trendPhysicalIndex + 1) % 3;

            // 绘制趋势图
            DrawTrendChart(trendPhysicalIndex);

            // 切换显示
            plotView1.Model = trendModel;

            // Recorded so that later redraws by DrawWaveform, DrawSpectrum, UpdatePlot and the
            // unit switch leave the trend on screen.
            currentPlotMode = "Trend";

            // 更新状态
            UpdateStatus("Trend - " + GetPhysicalUnit(trendPhysicalIndex, isMetric));
        }

        /// <summary>
        /// 绘制趋势图
        /// </summary>
        /// <param name="physicalIndex">物理参数索引（0 = 加速度, 1 = 速度, 2 = 位移）</param>
        private void DrawTrendChart(int physicalIndex)
        {
            // Without a selected point that has records nothing is drawn, and the previous
            // trendModel stays.
            if (currentPoint == null || currentPoint.DataRow.Count == 0)
                return;

            string yAxisTitle = GetPhysicalUnit(physicalIndex, isMetric);

            // A new model on each call, so the trend field always reflects the current point and
            // unit.
            trendModel = new PlotModel
            {
                Title = $"Trend - {yAxisTitle}",
            };

            // X轴：序号，保证整数显示
            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Serial",
                MajorStep = 1,
                MinorStep = 1,
                LabelFormatter = x => x.ToString("F0")
            };
            trendModel.Axes.Add(xAxis);

            // Y轴：物理量
            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = yAxisTitle,
            };
            trendModel.Axes.Add(yAxis);

            // 创建曲线
            var series = new LineSeries
            {
                Color = OxyColors.Green,
                StrokeThickness = 2,
                MarkerType = MarkerType.Circle,
                MarkerSize = 3
            };

            // 添加各时间点数据
            for (int i = 0; i < currentPoint.DataRow.Count; i++)
            {
                double value = 0;
                switch (physicalIndex)
                {
                    case 0: // 使用处理后的值（已考虑公英制）
                        // Value_* hold the converted values, so the trend follows the current
                        // unit; a physicalIndex outside 0 to 2 plots zeros.
                        value = currentPoint.DataRow[i].Value_A;
                        break;
                    case 1:
                        value = currentPoint.DataRow[i].Value_V;
                        break;
                    case 2:
                        value = currentPoint.DataRow[i].Value_D;
                        break;
                }

                // x is the 1-based record number, matching the Serial column of the detail grid.
                series.Points.Add(new DataPoint(i + 1, value));
            }

            trendModel.Series.Add(series);

            // 刷新显示
            plotView1.Model = trendModel;
            plotView1.Refresh();
        }

        /// <summary>
        /// 数据详情格式化
        /// </summary>
        private void Dgv_DataDetail_CellFormatting(object sender,
            DataGridViewCellFormattingEventArgs e)
        {
            // Indexes detailRows directly because the grid is bound to it, so grid row n is
            // detailRows[n]. The bounds test skips the header row and any row beyond the list.
            if (e.RowIndex < 0 || e.RowIndex >= detailRows.Count)
                return;

            var row = detailRows[e.RowIndex];
            if (row == null) return;

            var columnName = dgv_DataDetail.Columns[e.ColumnIndex].Name;

            // 设置预警值格式和单位
            if (columnName == "col_Alarm1" || columnName == "col_Alarm2")
            {
                string unit = GetWarningUnit(row.Para, isMetric);
                // Alarm cells are rendered as the value followed by the unit; for example, Alarm1
                // 12.5 on a velocity row in metric gives 12.500(mm/s). FormattingApplied tells the
                // grid not to apply the column's F3 format on top of that.
                e.Value = $"{(columnName == "col_Alarm1" ? row.Alarm1 : row.Alarm2):F3}({unit})";
                e.FormattingApplied = true;
            }

            // 设置主值高亮
            if ((columnName == "col_ValueA" && row.Para == 0) ||
                (columnName == "col_ValueV" && row.Para == 1) ||
                (columnName == "col_ValueD" && row.Para == 2))
            {
                // The value column that matches the row's main parameter is shown in red; Para 3
                // colours none.
                e.CellStyle.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// 绘制波形图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_WAVE_Click(object sender, EventArgs e)
        {
            // Shows the last model DrawWaveform built, which belongs to the point drawn most
            // recently.
            if (plotView1 != null)
            {
                currentPlotMode = "Wave";
                plotView1.Model = waveModel;
                plotView1.Refresh();
                UpdateStatus("Wave");
            }
        }

        /// <summary>
        /// 构建波形图模型
        /// </summary>
        /// <param name="data">测点数据</param>
        /// <returns>构建好的PlotModel</returns>
        private PlotModel BuildWaveModel(PointData data)
        {
            PlotModel model = new PlotModel { Title = $"Point {data.PointNum} Wave" };

            // 公英制单位
            string unit = isMetric ? "Acc.(m/s²)" : "Acc.(g)";

            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = "Point"
            });
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = unit,
            });

            var samples = ExtractAccelerationSamples(data);

            var series = new LineSeries
            {
                Color = OxyColors.Blue
            };
            for (int i = 0; i < samples.Count; i++)
            {
                series.Points.Add(new DataPoint(i, samples[i]));
            }
            model.Series.Add(series);

            return model;
        }

        // 频谱按钮
        private void btn_FFT_Click(object sender, EventArgs e)
        {
            // Shows the last spectrum built, which is the empty start-up model if no point has had
            // 64 samples yet.
            if (plotView1 != null)
            {
                currentPlotMode = "FFT";
                plotView1.Model = fftModel;
                plotView1.Refresh();
                UpdateStatus("Spectrum");
            }
        }

        #endregion

        #region 输出数据按钮

        /// <summary>
        /// 导出单个测点为Word文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_WORD_Click(object sender, EventArgs e)
        {
            // Sequence: a selected point is required, InfoDialog collects the report fields, a
            // path is picked, and the export then runs on a worker thread while the button is
            // disabled. Cancelling either dialog ends the handler with nothing changed.
            if (currentPoint == null)
            {
                MessageBox.Show("Select one point first！");
                return;
            }

            using (InfoDialog dlg = new InfoDialog())
            {
                // 如果用户取消，直接返回
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                // 选择保存文件
                using (SaveFileDialog saveDialog = new SaveFileDialog())
                {
                    saveDialog.Filter = "Word|*.doc";
                    saveDialog.Title = "Save Word";
                    saveDialog.FileName = $"Point{currentPoint.PointNum}";

                    if (saveDialog.ShowDialog() != DialogResult.OK)
                        return;

                    // 给文件名加上时间戳
                    string baseName = Path.GetFileNameWithoutExtension(saveDialog.FileName);
                    string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    string newFileName = $"{baseName}_{timeStamp}.doc";
                    string fullPath = Path.Combine(
                        Path.GetDirectoryName(saveDialog.FileName),
                        newFileName
                    );

                    // 显示进度条
                    progressBar1.Visible = true;
                    btn_WORD.Enabled = false;

                    try
                    {
                        // 进度回调
                        var progress = new Progress<int>(p =>
                        {
                            // Progress<int> was created on the UI thread, so this callback is
                            // posted back there and may touch the controls.
                            progressBar1.Value = p;
                            statusLabel.Text = $"Export Word... {p}%";
                        });

                        // 后台线程执行导出
                        await Task.Run(() =>
                        {
                            var exporter = new DataExporter();
                            exporter.ExportSingleToWord(
                                currentPoint,        // 当前测点
                                fullPath,            // 完整保存路径
                                dlg.Company,
                                dlg.Device,
                                dlg.TestPoint,
                                dlg.Operator,
                                dlg.Remark,
                                progress );
                        });

                        MessageBox.Show("Word Export Success！");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Export Failed: " + ex.Message);
                    }
                    finally
                    {
                        // Runs on success and failure alike, restoring the button and the status
                        // text.
                        progressBar1.Visible = false;
                        btn_WORD.Enabled = true;
                        statusLabel.Text = "Ready";
                    }
                }
            }
        }

        /// <summary>
        /// 导出单个测点为Excel文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_EXCEL_Click(object sender, EventArgs e)
        {
            // Same flow as the Word export but writing .xlsx; here the unit choice is passed in as
            // isMetric rather than read inside the exporter.
            if (currentPoint == null)
            {
                MessageBox.Show("Select a point first！");
                return;
            }

            using (InfoDialog dlg = new InfoDialog())
            {
                // 如果用户取消，直接返回
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;  

                // 选择保存文件
                using (SaveFileDialog saveDialog = new SaveFileDialog())
                {
                    saveDialog.Filter = "EXCEL|*.xlsx";
                    saveDialog.Title = "Save EXCEL";
                    saveDialog.FileName = $"Point{currentPoint.PointNum}";
                    

                    if (saveDialog.ShowDialog() != DialogResult.OK)
                        return;

                    // 给文件名加上时间戳
                    string baseName = Path.GetFileNameWithoutExtension(saveDialog.FileName);
                    string timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    string newFileName = $"{baseName}_{timeStamp}.xlsx";
                    string fullPath = Path.Combine(
                        Path.GetDirectoryName(saveDialog.FileName),
                        newFileName
                    );

                    // 显示进度条
                    progressBar1.Visible = true;
                    btn_EXCEL.Enabled = false;

                    try
                    {
                        // 进度回调
                        var progress = new Progress<int>(p =>
                        {
                            progressBar1.Value = p;
                            statusLabel.Text = $"Export EXCEL... {p}%";
                        });

                        // 后台线程执行导出
                        await Task.Run(() =>
                        {
                            var exporter = new DataExporter();
                            exporter.ExportSingleToExcel(
                                currentPoint,      // 当前测点
                                fullPath,          // 完整保存路径
                                dlg.Company,
                                dlg.Device,
                                dlg.TestPoint,
                                dlg.Operator,
                                dlg.Remark,
                                isMetric,
                                progress
                            );
                        });

                        MessageBox.Show("EXCEL Export Success！");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Export Failed: " + ex.Message);
                    }
                    finally
                    {
                        progressBar1.Visible = false;
                        btn_EXCEL.Enabled = true;
                        statusLabel.Text = "Ready";
                    }
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 保存数据到文件
        /// </summary>
        private void btn_SaveData_Click(object sender, EventArgs e)
        {
            // Saves every point collected or loaded, not only the selected one.
            if (allPointData == null || allPointData.Count == 0)
            {
                MessageBox.Show("No data！");
                return;
            }

            // The stamp has one-second resolution and the file is opened with FileMode.Create, so
            // two saves within the same second leave only the second file.
            string fileName = $"Data{DateTime.Now:yyyyMMdd_HHmmss}.vibdat";
            string fullPath = Path.Combine(DataFolder, fileName);

            try
            {
                // 保存数据
                SaveDataToBin(fullPath);
                MessageBox.Show("Save Success！");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Save Failed：{ex.Message}");
            }
        }

        /// <summary>
        /// 保存检测数据为.vibdat二进制格式文件
        /// </summary>
        /// <param name="filePath">保存路径（完整文件路径，如：D:/Data/VibData_20260116143000.vibdat）</param>
        private void SaveDataToBin(string filePath)
        {
            // 创建文件流，FileMode.Create=覆盖同名文件
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                // 二进制写入器，小端序（C#默认）
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    // 文件头
                    writer.Write(0x56494244); // "VIBD"的ASCII码
                    // File layout, all little-endian from BinaryWriter: an int32 magic number, a
                    // version byte of 1, an int64 from DateTime.ToBinary and an int32 point count.
                    // LoadDataFromBin reads these fields in the same order.
                    writer.Write((byte)1);    // 版本号
                    writer.Write(DateTime.Now.ToBinary()); // 保存时间
                    writer.Write(allPointData.Count); //测点总数

                    // 遍历所有测点数据
                    foreach (var point in allPointData)
                    {
                        // Keys come from byte point numbers, so this cast keeps their value.
                        byte pointId = (byte)point.Key;
                        var pointData = point.Value;

                        writer.Write(pointId);                // 测点编号（1字节）
                        // The count written is DataRow.Count while the records come from
                        // RawValueBytes. The two agree because every 28-byte record yields a row,
                        // both in CollectPoint and in LoadDataFromBin.
                        writer.Write(pointData.DataRow.Count); // 该测点检测数据条数
                        writer.Write(pointData.WaveList.Count); // 波形数据段数

                        // 存储原始测值
                        foreach (var rawBytes in pointData.RawValueBytes)
                        {
                            // Each raw record is written as its 28 bytes with no length prefix,
                            // which is why the reader uses a fixed ReadBytes(28).
                            writer.Write(rawBytes);
                        }

                        // ========== 写入波形数据 ==========
                        foreach (var waveSegment in pointData.WaveList)
                        {
                            // Wave segments vary in length, so each gets an int32 length prefix.
                            // For example, one point with 2 records and segments of 20 and 224
                            // bytes gives a file of 17 + 9 + 56 + 252 = 334 bytes.
                            writer.Write(waveSegment.Length); // 每段数据长度
                            writer.Write(waveSegment);        // 波形原始字节
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 写入原始测值数据（4字节/值）
        /// </summary>
        /// <param name="writer">二进制写入器</param>
        /// <param name="row">检测数据行</param>
        private void WriteValueData(BinaryWriter writer, DataDetailRow row)
        {
            // 有效值
            writer.Write(row.Value_A);
            writer.Write(row.Value_V);
            writer.Write(row.Value_D);
            writer.Write(Encoding.ASCII.GetBytes(row.Time.ToString("yyMMddHHmmss")));
        }

        /// <summary>
        /// 点击"DataManager" 按钮 - 打开"历史数据浏览器"窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_DataManager_Click(object sender, EventArgs e)
        {
            // Only an OK result leads to a load from SelectedFilePath; any exception while reading
            // the file is shown as a message.
            using (HistoryBrowserForm historyForm = new HistoryBrowserForm())
            {
                if (historyForm.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // 加载选中的.vibdat文件
                        LoadDataFromBin(historyForm.SelectedFilePath);
                        statusLabel.Text = $"Data Loaded：{Path.GetFileName(historyForm.SelectedFilePath)}";
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Load Failed：{ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// 从.vibdat文件读取数据并更新界面
        /// </summary>
        private void LoadDataFromBin(string filePath)
        {
            // Reads the fields in exactly the order SaveDataToBin writes them, so a change to one
            // format must be mirrored in the other.
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // 校验文件头
                    int magicNum = reader.ReadInt32();
                    // A wrong magic number throws before allPointData is cleared, so the data
                    // already on screen stays.
                    if (magicNum != 0x56494244)
                        throw new InvalidDataException("Invalid File Format！");

                    // The version byte is read only to keep the stream aligned; its value is not
                    // used.
                    reader.ReadByte();  // 版本号
                    DateTime saveTime = DateTime.FromBinary(reader.ReadInt64()); // 保存时间
                    int pointCount = reader.ReadInt32(); // 总测点数

                    // 清空原有数据
                    allPointData.Clear();

                    // 逐个测点读取数据
                    for (int i = 0; i < pointCount; i++)
                    {
                        // 读取测点基础信息
                        byte pointId = reader.ReadByte();     // 测点编号（1字节）
                        // Counts are read as int32, as they were written; ValueNum keeps only the
                        // low eight bits of valueNum.
                        int valueNum = reader.ReadInt32();    // 检测数据条数
                        int waveNum = reader.ReadInt32();     // 波形数据段数

                        // 创建测点对象
                        var pointData = new PointData
                        {
                            PointNum = pointId,
                            ValueNum = (byte)valueNum,
                            DataRow = new List<DataDetailRow>(),
                            WaveList = new List<byte[]>(),
                            RawValueBytes = new List<byte[]>()
                        };

                        // 读取原始测值
                        for (int j = 0; j < valueNum; j++)
                        {
                            // 读取原始测值（28字节）
                            byte[] rawBytes = reader.ReadBytes(28);
                            // Rows are rebuilt by decoding the stored raw records, so they come
                            // out in the units isMetric selects at load time.
                            pointData.RawValueBytes.Add(rawBytes);
                            DataDetailRow row = DecodeFromRawBytes(rawBytes);
                            pointData.DataRow.Add(row);
                        }

                        // 重排 DataRow 的索引，确保连续
                        for (int j = 0; j < pointData.DataRow.Count; j++)
                        {
                            pointData.DataRow[j].Index = j + 1;
                        }

                        // 读取波形数据
                        for (int j = 0; j < waveNum; j++)
                        {
                            // Each segment's int32 length says how many bytes follow it.
                            int waveLen = reader.ReadInt32();
                            byte[] waveData = reader.ReadBytes(waveLen);
                            pointData.WaveList.Add(waveData);
                        }

                        // 存储到全局字典
                        allPointData.Add(pointId, pointData);
                    }

                    // 重新刷新绑定列表
                    pointBindingList.Clear();
                    foreach (var p in allPointData.Values.OrderBy(x => x.PointNum))
                    {
                        pointBindingList.Add(p);
                    }

                    // 自动选中第一个测点并触发显示
                    if (pointBindingList.Count > 0)
                    {
                        // 1. 先设置 currentPoint 为第一个测点
                        currentPoint = pointBindingList[0];

                        // 2. 更新列标题
                        UpdateColumnHeaders();

                        // 3. 刷新显示
                        RefreshDisplayForPoint(currentPoint.PointNum);

                        // 保持 UI 选中同步
                        int targetIndex = 0;
                        // RefreshDisplayForPoint above has already filled the detail rows and
                        // updated the plot. The selection, rows and charts are set again below so
                        // that the grid highlight and the rebuilt wave and spectrum models match
                        // the first point.
                        dgv_FileList.ClearSelection();
                        dgv_FileList.Rows[targetIndex].Selected = true;

                        currentPoint = pointBindingList[targetIndex];

                        detailRows.Clear();
                        foreach (var row in currentPoint.DataRow)
                        {
                            detailRows.Add(row);
                        }

                        // The charts are drawn synchronously here, on the caller's thread, as after
                        // Load.
                        DoWaveAndFFT(currentPoint);
                    }
                }
            }
        }

        /// <summary>
        /// 从原始 28 字节解码 DataDetailRow
        /// </summary>
        private DataDetailRow DecodeFromRawBytes(byte[] raw)
        {
            // 复用 DecodeFrame 逻辑
            return DecodeFrame(raw);
        }

        /// <summary>
        /// 切换公英制按钮点击事件
        /// </summary>
        private void btn_Unit_Click(object sender, EventArgs e)
        {
            // isMetric is static and is read by every view and by DataExporter, so the switch
            // takes effect everywhere at once.
            isMetric = !isMetric;

            // 刷新所有point数据的显示值
            foreach (var pointData in allPointData.Values)
            {
                foreach (var row in pointData.DataRow)
                {
                    // Values are recomputed from the stored metric originals each time, so
                    // switching back and forth never compounds rounding: 10 mm/s becomes about
                    // 0.3937 in/s and then exactly 10 again.
                    row.ConvertUnits(isMetric);
                }
            }

            // 若有当前选中点则刷新界面显示
            if (currentPoint != null)
            {
                // 更新列标题
                UpdateColumnHeaders();

                // 刷新界面显示
                RefreshDisplayForPoint(currentPoint.PointNum);

                // 刷新趋势图或波形图
                if (currentPlotMode == "Trend")
                {
                    // The trend keeps its chosen quantity and is redrawn in the new unit.
                    DrawTrendChart(trendPhysicalIndex);
                }
                else
                {
                    // 重新绘制当前图表
                    DoWaveAndFFT(currentPoint);
                }
            }

            // 更新按钮文本
            btn_Unit.Text = isMetric ? "Unit(Metric)" : "Unit(Imperial)";
        }

        /// <summary>
        /// 刷新指定点的显示数据
        /// </summary>
        private void RefreshDisplayForPoint(int pointId)
        {
            // The id only guards the call; the rows shown are currentPoint's, so callers pass
            // currentPoint.PointNum.
            if (!allPointData.ContainsKey(pointId)) return;

            // ========== 只重建 DataGridView 数据（解码正确）==========
            UpdateColumnHeaders();

            // 清空并重新填充 DataGridView（不手动操作 Rows）
            detailRows.Clear();
            int index = 1;
            foreach (var row in currentPoint.DataRow)
            {
                // Renumbers the rows 1 to n. The objects are shared, so this also changes the
                // Index held in allPointData.
                row.Index = index;
                detailRows.Add(row);
                index++;
            }

            // 刷新控件显示
            dgv_DataDetail.Refresh();

            UpdatePlot();
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 更新绘图
        /// </summary>
        private void UpdatePlot()
        {
            // With nothing to show, an empty titled model replaces the view.
            if (currentPoint == null || currentPoint.DataRow == null || currentPoint.DataRow.Count == 0)
            {
                plotView1.Model = new PlotModel { Title = "No data！" };
                plotView1.Refresh();
                return;
            }

            if (currentPlotMode == "Trend")
            {
                if (plotView1 != null)
                {
                    // Here the trend is always drawn for acceleration, index 0.
                    DrawTrendChart(0);
                    plotView1.Model = trendModel;
                    plotView1.Refresh();
                }
                UpdateStatus("Trend");
            }
            else if (currentPlotMode == "Wave")
            {
                if (plotView1 != null)
                {
                    // Wave mode shows the existing model without rebuilding it.
                    plotView1.Model = waveModel;
                    plotView1.Refresh();
                }
                UpdateStatus("Wave");
            }
            else
            {
                // Any other mode rebuilds both charts; the mode is then FFT, so DrawSpectrum puts
                // the spectrum on screen.
                DoWaveAndFFT(currentPoint);
                UpdateStatus("Spectrum");
            }
        }
        #endregion

        #region 数据详情行类

        /// <summary>
        /// 数据详情行类 - 用于绑定显示单个检测数据详情
        /// </summary>
        public class DataDetailRow
        {
            /// <summary>
            /// 序列号 - 测量点的顺序编号
            /// </summary>
            public int Index { get; set; }
            
            /// <summary>
            /// 当前加速度值 - 加速度测量值（公制：m/s²，英制：g）
            /// </summary>
            public float Value_A { get; set; }
            
            /// <summary>
            /// 当前速度值 - 速度测量值（公制：mm/s，英制：in/s）
            /// </summary>
            public float Value_V { get; set; }
            
            /// <summary>
            /// 当前位移值 - 位移测量值（公制：mm，英制：mil）
            /// </summary>
            public float Value_D { get; set; }
            
            /// <summary>
            /// 报警值1 - 第一级报警阈值
            /// </summary>
            public float Alarm1 { get; set; }
            
            /// <summary>
            /// 报警值2 - 第二级报警阈值
            /// </summary>
            public float Alarm2 { get; set; }
            
            /// <summary>
            /// 频带工况 - 测量时的频率带宽设置（如：10-200Hz, 10-500Hz等）
            /// </summary>
            public string FreqBand { get; set; }
            
            /// <summary>
            /// 报警状态 - 当前测点的报警状态（如：OK, Alarm1, Alarm2等）
            /// </summary>
            public string Alarm_Stat { get; set; }
            
            /// <summary>
            /// 测量时间 - 数据采集的时间戳
            /// </summary>
            public DateTime Time { get; set; }

            #region 转换

            /// <summary>
            /// 主参数类型 - 标识当前数据行的主参数类型（0=加速度, 1=速度, 2=位移）
            /// </summary>
            public int Para { get; set; }
            
            /// <summary>
            /// 原始加速度值 - 公制下的原始加速度值（m/s²）
            /// 保留公制数据，用于公英制转换
            /// </summary>
            public float Original_A { get; set; }
            
            /// <summary>
            /// 原始速度值 - 公制下的原始速度值（mm/s）
            /// 保留公制数据，用于公英制转换
            /// </summary>
            public float Original_V { get; set; }
            
            /// <summary>
            /// 原始位移值 - 公制下的原始位移值（mm）
            /// 保留公制数据，用于公英制转换
            /// </summary>
            public float Original_D { get; set; }
            
            /// <summary>
            /// 原始预警值1 - 公制下的原始预警值1
            /// 保留公制数据，用于公英制转换
            /// </summary>
            public float Original_Alarm1 { get; set; }
            
            /// <summary>
            /// 原始预警值2 - 公制下的原始预警值2
            /// 保留公制数据，用于公英制转换
            /// </summary>
            public float Original_Alarm2 { get; set; }

            /// <summary>
            /// 转换公英制单位
            /// </summary>
            /// <param name="toMetric">是否转换为公制</param>
            public void ConvertUnits(bool toMetric)
            {
                // 转换数值
                if (toMetric)
                {
                    // 切换到公制：使用原始值
                    Value_A = Original_A;  // m/s²
                    // Metric copies the originals back, so the decoded floats return unchanged.
                    Value_V = Original_V;   // mm/s
                    Value_D = Original_D;   // mm
                }
                else
                {
                    // 切换到英制：根据参数类型转换
                    Value_A = Original_A * (float)MPS2_TO_G;  // m/s² → g
                    // All three values are converted whatever Para is, each with its own factor
                    // cast to float: 9.80665 m/s² gives about 1.000 g, and 0.0254 mm gives about
                    // 1.000 mil.
                    Value_V = Original_V * (float)MMS_TO_IPS;  // mm/s → in/s
                    Value_D = Original_D * (float)MM_TO_MIL;    // mm → mil
                }

                // 转换报警值
                if (toMetric)
                {
                    // 切换到公制：直接使用原始值
                    Alarm1 = Original_Alarm1;
                    Alarm2 = Original_Alarm2;
                }
                else
                {
                    // 切换到英制：单位转换
                    switch (Para)
                    {
                        // Both alarm levels are in the unit of the row's main parameter, so Para
                        // picks the factor; on a displacement row, 0.1 mm becomes about 3.937 mil.
                        case 0: // 加速度：m/s² → g
                            // 1 m/s² = 0.1019716 g
                            Alarm1 = Original_Alarm1 * (float)MPS2_TO_G;
                            Alarm2 = Original_Alarm2 * (float)MPS2_TO_G;
                            break;
                        case 1: // 速度：mm/s → in/s
                            // 1 mm/s = 0.0393701 in/s
                            Alarm1 = Original_Alarm1 * (float)MMS_TO_IPS;
                            Alarm2 = Original_Alarm2 * (float)MMS_TO_IPS;
                            break;
                        case 2: // 位移：mm → mil
                            // 1 mm = 39.3701 mil
                            Alarm1 = Original_Alarm1 * (float)MM_TO_MIL;
                            Alarm2 = Original_Alarm2 * (float)MM_TO_MIL;
                            break;
                        // The two status bits can give Para 3; its alarms keep the decoded values.
                        default:
                            Alarm1 = Original_Alarm1;
                            Alarm2 = Original_Alarm2;
                            break;
                    }
                }
            }

            /// <summary>
            /// 获取带物理量单位的预警值及详细解析
            /// </summary>
            /// <param name="isMetric">是否为公制</param>
            /// <returns>预警值单位</returns>
            public string Alarm1WithUnit(bool isMetric)
            {
                // 物理量单位
                string physicalUnit = GetUnitByPara(Para, isMetric);
                // Uses Alarm1 as last converted, with isMetric only choosing the label; for
                // example, 3.5 on an acceleration row in imperial gives 3.500 (g).
                return Alarm1.ToString("F3") + " " + physicalUnit;
            }

            /// <summary>
            /// 获取带物理量单位的预警值及详细解析
            /// </summary>
            /// <param name="isMetric">是否为公制</param>
            /// <returns>预警值单位</returns>
            public string Alarm2WithUnit(bool isMetric)
            {
                // 物理量单位
                string physicalUnit = GetUnitByPara(Para, isMetric);
                return Alarm2.ToString("F3") + " " + physicalUnit;
            }

            /// <summary>
            /// 根据参数类型获取对应单位
            /// </summary>
            private string GetUnitByPara(int para, bool isMetric)
            {
                // Units are returned in parentheses. Para 3 gets an empty unit, which leaves a
                // trailing space after the number.
                switch (para)
                {
                    case 0: // 加速度
                        return isMetric ? "(m/s²)" : "(g)";
                    case 1: // 速度
                        return isMetric ? "(mm/s)" : "(in/s)";
                    case 2: // 位移
                        return isMetric ? "(mm)" : "(mil)";
                    default:
                        return "";
                }
            }

            #endregion
        }
        #endregion


        /// <summary>
        /// FFT频谱分析类 - 负责将时域波形转换为频域频谱，支持快速傅里叶变换和频谱计算
        /// </summary>
        public class FFTAnalyzer
        {
            /// <summary>
            /// FFT计算窗口大小（点数）
            /// </summary>
            private readonly int fftSize;

            /// <summary>
            /// 信号采样率（Hz）
            /// </summary>
            private readonly double samplingRate;

            /// <summary>
            /// 构造函数，初始化FFT分析器
            /// </summary>
            /// <param name="fftSize">FFT计算窗口大小（建议使用2的幂次方）</param>
            /// <param name="samplingRate">信号采样率（Hz）</param>
            public FFTAnalyzer(int fftSize, double samplingRate)
            {
                // fftSize sets both the buffer length and the bin spacing, samplingRate / fftSize,
                // that ComputeSpectrum uses.
                this.fftSize = fftSize;
                this.samplingRate = samplingRate;
            }

            /// <summary>
            /// 计算时域信号的FFT频谱
            /// </summary>
            /// <param name="timeData">时域信号数组（加速度波形数据，单位：m/s²）</param>
            /// <returns>频谱结果：(frequencyAxis - 频率轴数组（Hz), amplitudeSpectrum - 幅值谱数组（m/s²）)</returns>
            public (double[] frequencyAxis, double[] amplitudeSpectrum) ComputeSpectrum(double[] timeData)
            {
                // 1. 初始化复数数组并补零至指定长度
                Complex[] signal = new Complex[fftSize];

                // 填充实际时域数据
                for (int i = 0; i < fftSize && i < timeData.Length; i++)
                    signal[i] = new Complex(timeData[i], 0);

                // 填充剩余项为0（补零操作，提高频率分辨率）
                for (int i = timeData.Length; i < fftSize; i++)
                    signal[i] = new Complex(0, 0);

                // 2. 应用汉宁窗，减少FFT的频谱泄漏
                double[] window = new double[fftSize];
                // A Hann window over all fftSize points, the padded zeros included; window[0] and
                // window[fftSize - 1] are 0. For 2048 points windowSum comes to (2048 - 1) / 2 =
                // 1023.5.
                double windowSum = 0;

                for (int i = 0; i < fftSize; i++)
                {
                    // 汉宁窗计算公式
                    window[i] = 0.5 * (1 - Math.Cos(2 * Math.PI * i / (fftSize - 1)));
                    windowSum += window[i];

                    // 应用窗函数到信号数据
                    signal[i] *= window[i];
                }

                // 3. 执行快速傅里叶变换
                // 非对称缩放：正变换不做缩放
                Fourier.Forward(signal, FourierOptions.AsymmetricScaling);

                // 4. 提取单边幅值谱
                int halfSize = fftSize / 2;
                // Only bins 0 to fftSize / 2 - 1 are kept, 1024 bins for 2048 points, so the bin
                // at half the sampling rate is left out.
                double[] frequencyAxis = new double[halfSize];
                double[] amplitudeSpectrum = new double[halfSize];

                // 窗口归一化系数（用于补偿汉宁窗带来的幅值衰减）
                double scaleFactor = 2.0 / windowSum;

                for (int i = 0; i < halfSize; i++)
                {
                    // 计算第i个频率点的频率值
                    frequencyAxis[i] = i * samplingRate / fftSize;

                    // 计算幅值：复数模 × 窗口补偿系数
                    amplitudeSpectrum[i] = signal[i].Magnitude * scaleFactor;
                }

                return (frequencyAxis, amplitudeSpectrum);
            }
        }

        #region 数据导出

        /// <summary>
        /// 数据导出类 - 负责将测点数据及相关报告导出为指定格式（CSV/Excel/Word）
        /// </summary>
        public class DataExporter
        {
            #region CSV导出

            /// <summary>
            /// 导出所有测点数据为CSV格式
            /// 为了批量导出多个测点数据，同时保留时间序列和主参数信息
            /// </summary>
            /// <param name="allPointData">全局测点数据字典（key: 测点ID, value: PointData）</param>
            /// <param name="folderPath">导出文件夹路径（可选，默认当前目录）</param>
            public void ExportAllToCsv(Dictionary<int, PointData> allPointData, string folderPath = null)
            {
                // Writes one UTF-8 CSV per point, named by its id and a one-second stamp. Rows
                // hold Value_* and the alarms as last converted, formatted by the interpolation
                // with the current culture.
                if (folderPath == null)
                    folderPath = Application.StartupPath;

                foreach (var kvp in allPointData)
                {
                    int pointId = kvp.Key;
                    PointData data = kvp.Value;

                    using (StreamWriter sw = new StreamWriter(
                        Path.Combine(folderPath, $"Point{pointId}_data_{DateTime.Now:yyyyMMddHHmmss}.csv"), false, Encoding.UTF8))
                    {
                        // 写表头
                        sw.WriteLine("Serial,Acc.(m/s²),Vel.(mm/s),Disp.(mm),Alarm1,Alarm2,Band,Stat,Time");

                        // 写数据行
                        foreach (var row in data.DataRow)
                        {
                            sw.WriteLine(
                                $"{row.Index}," +
                                $"{row.Value_A}," +
                                $"{row.Value_V}," +
                                $"{row.Value_D}," +
                                $"{row.Alarm1}," +
                                $"{row.Alarm2}," +
                                $"{row.FreqBand}," +
                                $"{row.Alarm_Stat}," +
                                $"{row.Time:yyyy-MM-dd HH:mm:ss}");
                        }
                    }
                }

                MessageBox.Show($"EXCEL Export， {allPointData.Count} File，Save as {folderPath}");
            }

            #endregion

            #region EXCEL导出

            /// <summary>
            /// 导出所有测点数据为Excel文件，包含数据表格、趋势图、波形图和频谱图
            /// 为了方便用户查看整体测点数据并生成图表报告
            /// </summary>
            /// <param name="allPointData">全局测点数据字典</param>
            /// <param name="folderPath">导出文件夹路径（必填）</param>
            /// <param name="isMetric">是否使用公制单位</param>
            /// <param name="progress">进度回调（0-100%）</param>
            public void ExportAllToExcel(Dictionary<int, PointData> allPointData, string folderPath, bool isMetric, IProgress<int> progress = null)
            {
                // Builds one workbook per point that has records, each with the record table and
                // three chart images below it.
                if (folderPath == null)
                    folderPath = Application.StartupPath;

                int totalCount = allPointData.Count;
                int currentIndex = 0;

                foreach (var kvp in allPointData)
                {
                    int pointId = kvp.Key;
                    PointData data = kvp.Value;

                    if (data.DataRow == null || data.DataRow.Count == 0)
                        continue;

                    // OfficeOpenXml cells are 1-based: row 1 holds the header, and record i goes
                    // to row i + 2.
                    using (var package = new OfficeOpenXml.ExcelPackage())
                    {
                        var ws = package.Workbook.Worksheets.Add("Report");

                        string[] header = { "Serial", "Acc.(m/s²)", "Vel.(mm/s)", "Disp.(mm)", "Alarm1", "Alarm2", "Band", "Stat", "Time" };

                        // 写表头
                        for (int i = 0; i < header.Length; i++)
                            ws.Cells[1, i + 1].Value = header[i];

                        // 写数据
                        for (int i = 0; i < data.DataRow.Count; i++)
                        {
                            var row = data.DataRow[i];
                            ws.Cells[i + 2, 1].Value = row.Index;
                            ws.Cells[i + 2, 2].Value = row.Value_A;
                            ws.Cells[i + 2, 3].Value = row.Value_V;
                            ws.Cells[i + 2, 4].Value = row.Value_D;
                            ws.Cells[i + 2, 5].Value = row.Alarm1;
                            ws.Cells[i + 2, 6].Value = row.Alarm2;
                            ws.Cells[i + 2, 7].Value = row.FreqBand;
                            ws.Cells[i + 2, 8].Value = row.Alarm_Stat;
                            ws.Cells[i + 2, 9].Value = row.Time.ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        ws.Cells.AutoFitColumns();

                        // 生成图片
                        string trendPng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                        string wavePng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                        string spectrumPng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

                        var trendModel = CreateTrendModel(data, isMetric);
                        var waveModel = CreateWaveformModel(data, isMetric);
                        var spectrumModel = CreateSpectrumModel(data, isMetric);

                        SavePlotModelToPng(trendModel, trendPng);
                        SavePlotModelToPng(waveModel, wavePng);
                        SavePlotModelToPng(spectrumModel, spectrumPng);

                        // 插入图片
                        var pic1 = ws.Drawings.AddPicture("Trend", new FileInfo(trendPng));
                        // The three pictures are stacked 25 rows apart, starting just below the
                        // table, each sized 600 × 400.
                        pic1.SetPosition(data.DataRow.Count + 2, 0, 0, 0);
                        pic1.SetSize(600, 400);

                        var pic2 = ws.Drawings.AddPicture("Wave", new FileInfo(wavePng));
                        pic2.SetPosition(data.DataRow.Count + 2 + 25, 0, 0, 0);
                        pic2.SetSize(600, 400);

                        var pic3 = ws.Drawings.AddPicture("FFT", new FileInfo(spectrumPng));
                        pic3.SetPosition(data.DataRow.Count + 2 + 50, 0, 0, 0);
                        pic3.SetSize(600, 400);

                        string filePath = Path.Combine(folderPath, $"Ponit{pointId}_{DateTime.Now:yyyyMMddHHmmss}.xlsx");
                        package.SaveAs(new FileInfo(filePath));

                        // 删除临时文件
                        File.Delete(trendPng);
                        // The temporary images are removed once the workbook has been saved.
                        File.Delete(wavePng);
                        File.Delete(spectrumPng);
                    }

                    currentIndex++;
                    // Percentage of points done; for example, 3 of 4 gives 75.
                    int percent = (int)((double)currentIndex / totalCount * 100);
                    progress?.Report(percent);
                }
            }

            /// <summary>
            /// 导出单个测点数据为Excel文件，包含信息表格、数据表和图表
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="filePath">导出文件路径</param>
            /// <param name="company">公司名称</param>
            /// <param name="device">设备名称</param>
            /// <param name="testPoint">测点名称</param>
            /// <param name="operatorName">操作人</param>
            /// <param name="remark">备注信息</param>
            /// <param name="isMetric">是否使用公制单位</param>
            /// <param name="progress">进度回调（0-100%）</param>
            public void ExportSingleToExcel(PointData data, string filePath, string company, string device, string testPoint, string operatorName, string remark, bool isMetric,
                IProgress<int> progress = null)
            {
                // Progress reports only completion, 100, after the report has been written.
                GenerateExcelReport(data, filePath, company, device, testPoint, operatorName, remark, isMetric);

                if (progress != null)
                {
                    progress.Report(100);
                }
            }

            #endregion

            #region EXCEL报告

            /// <summary>
            /// 生成Excel报告（单个测点）
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="filePath">保存路径</param>
            /// <param name="company">公司名称</param>
            /// <param name="device">设备名称</param>
            /// <param name="testPoint">测点名称</param>
            /// <param name="operatorName">操作人</param>
            /// <param name="remark">备注</param>
            /// <param name="isMetric">是否公制单位</param>
            private void GenerateExcelReport(PointData data, string filePath, string company, string device, string testPoint, string operatorName, string remark, bool isMetric)
            {
                // Sheet layout: rows 1 to 6 hold the InfoDialog fields and the export time, row 7
                // is blank, row 8 is the header, and records start at row 9.
                using (var package = new OfficeOpenXml.ExcelPackage())
                {
                    var ws = package.Workbook.Worksheets.Add("Report");

                    // ========== 基本信息 ==========
                    ws.Cells[1, 1].Value = "Company";
                    ws.Cells[1, 2].Value = company;
                    ws.Cells[2, 1].Value = "Equipment";
                    ws.Cells[2, 2].Value = device;
                    ws.Cells[3, 1].Value = "Point";
                    ws.Cells[3, 2].Value = testPoint;
                    ws.Cells[4, 1].Value = "Operator";
                    ws.Cells[4, 2].Value = operatorName;
                    ws.Cells[5, 1].Value = "Remark";
                    ws.Cells[5, 2].Value = remark;
                    ws.Cells[6, 1].Value = "Time";
                    ws.Cells[6, 2].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // ========== 表格数据 ==========
                    int dataStartRow = 8;

                    // The header units follow isMetric and match Value_* when the rows were last
                    // converted with the same flag.
                    string unitA = isMetric ? "m/s²" : "g";
                    string unitV = isMetric ? "mm/s" : "in/s";
                    string unitD = isMetric ? "mm" : "mil";

                    string[] headers = new string[]
                    {
                        "Serial",
                        "Acc.(" + unitA + ")",
                        "Vel.(" + unitV + ")",
                        "Dsip.(" + unitD + ")",
                        "Alarm1",
                        "Alarm2",
                        "Band",
                        "Stat",
                        "Time"
                    };

                    for (int i = 0; i < headers.Length; i++)
                    {
                        ws.Cells[dataStartRow, i + 1].Value = headers[i];
                    }

                    for (int i = 0; i < data.DataRow.Count; i++)
                    {
                        var row = data.DataRow[i];
                        ws.Cells[dataStartRow + 1 + i, 1].Value = row.Index;
                        ws.Cells[dataStartRow + 1 + i, 2].Value = row.Value_A;
                        ws.Cells[dataStartRow + 1 + i, 3].Value = row.Value_V;
                        ws.Cells[dataStartRow + 1 + i, 4].Value = row.Value_D;
                        // The alarm columns hold text that includes the unit, while the value
                        // columns stay numeric.
                        ws.Cells[dataStartRow + 1 + i, 5].Value = row.Alarm1WithUnit(isMetric);
                        ws.Cells[dataStartRow + 1 + i, 6].Value = row.Alarm2WithUnit(isMetric);
                        ws.Cells[dataStartRow + 1 + i, 7].Value = row.FreqBand;
                        ws.Cells[dataStartRow + 1 + i, 8].Value = row.Alarm_Stat;
                        ws.Cells[dataStartRow + 1 + i, 9].Value = row.Time.ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    ws.Cells.AutoFitColumns();

                    // ========== 生成图表 ==========
                    string trendPng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                    string wavePng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                    string spectrumPng = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

                    var trendModel = CreateTrendModel(data, isMetric);
                    var waveModel = CreateWaveformModel(data, isMetric);
                    var spectrumModel = CreateSpectrumModel(data, isMetric);

                    SavePlotModelToPng(trendModel, trendPng);
                    SavePlotModelToPng(waveModel, wavePng);
                    SavePlotModelToPng(spectrumModel, spectrumPng);

                    var pic1 = ws.Drawings.AddPicture("Trend", new FileInfo(trendPng));
                    // The first image starts 10 rows past the record count, and the next two
                    // follow 27 and 52 rows further down.
                    pic1.SetPosition(data.DataRow.Count + 10, 0, 0, 0);
                    pic1.SetSize(600, 400);

                    var pic2 = ws.Drawings.AddPicture("Wave", new FileInfo(wavePng));
                    pic2.SetPosition(data.DataRow.Count + 2 + 10 + 25, 0, 0, 0);
                    pic2.SetSize(600, 400);

                    var pic3 = ws.Drawings.AddPicture("Spectrum", new FileInfo(spectrumPng));
                    pic3.SetPosition(data.DataRow.Count + 2 + 10 + 25 + 25, 0, 0, 0);
                    pic3.SetSize(600, 400);

                    package.SaveAs(new FileInfo(filePath));

                    File.Delete(trendPng);
                    File.Delete(wavePng);
                    File.Delete(spectrumPng);
                }
            }

            #endregion

            #region Word导出

            /// <summary>
            /// 导出单个测点数据为Word文档，包含数据表格、基本信息和图表
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="filePath">导出文件路径</param>
            /// <param name="company">公司名称</param>
            /// <param name="device">设备名称</param>
            /// <param name="testPoint">测点名称</param>
            /// <param name="operatorName">操作人</param>
            /// <param name="remark">备注信息</param>
            /// <param name="progress">进度回调（0-100%）</param>
            public void ExportSingleToWord(PointData data, string filePath, string company, string device, string testPoint, string operatorName, string remark,
                IProgress<int> progress = null)
            {
                if (filePath == null)
                    filePath = Application.StartupPath;


                // isMetric here is Form1's static field, read when the export runs.
                GenerateWordReport(data.PointNum, data, filePath, company, device, testPoint, operatorName, remark, isMetric);

                // Progress reports only 100, once the document has been saved.
                if (progress != null)
                {
                    progress.Report(100);
                }
            }

            #endregion

            #region Word报告

            /// <summary>
            /// 生成Word报告（单个测点）
            /// </summary>
            /// <param name="pointId">测点ID</param>
            /// <param name="data">测点数据</param>
            /// <param name="filePath">保存路径</param>
            /// <param name="company">公司名称</param>
            /// <param name="device">设备名称</param>
            /// <param name="testPoint">测点名称</param>
            /// <param name="operatorName">操作人</param>
            /// <param name="remark">备注</param>
            /// <param name="isMetric">是否公制单位</param>
            private void GenerateWordReport(int pointId, PointData data, string filePath, string company, string device, string testPoint, string operatorName, string remark,
                bool isMetric)
            {
                // Automates Word through COM: it starts an instance, adds a document, sets the
                // margins, writes the info paragraph, the table and three chart images, saves,
                // closes and quits, then deletes the temporary images. Each helper appends a new
                // paragraph at the end, so content appears in the order of the calls.
                Microsoft.Office.Interop.Word.Application wordApp = null;
                Microsoft.Office.Interop.Word.Document wordDoc = null;

                // 创建Word应用程序实例
                wordApp = new Microsoft.Office.Interop.Word.Application();
                Microsoft.Office.Interop.Word.Documents wordDocs = wordApp.Documents;
                wordDoc = wordDocs.Add();

                // 设置页边距
                float margin = 2f;
                // CentimetersToPoints converts the 2 cm margin to about 56.7 points.
                wordDoc.PageSetup.TopMargin = wordApp.CentimetersToPoints(margin);
                wordDoc.PageSetup.BottomMargin = wordApp.CentimetersToPoints(margin);
                wordDoc.PageSetup.LeftMargin = wordApp.CentimetersToPoints(margin);
                wordDoc.PageSetup.RightMargin = wordApp.CentimetersToPoints(margin);

                // ========== 添加基本信息 ==========
                Microsoft.Office.Interop.Word.Paragraph infoParagraph = wordDoc.Content.Paragraphs.Add();
                infoParagraph.Range.Text = $"Company: {company}\nEquipment: {device}\nPoint: {testPoint}\nOperator: {operatorName}\nRemark: {remark}\nTime: {DateTime.Now:yyyy-MM-dd HH:mm:ss}";
                infoParagraph.Range.Font.Size = 11;
                // InsertParagraphAfter ends this block, so the table that follows starts in its
                // own paragraph.
                infoParagraph.Range.InsertParagraphAfter();

                // ========== 添加数据表格 ==========
                InsertDataTable(wordDoc, data, isMetric);

                // ========== 添加图表 ==========
                string trendPng = GenerateTrendChartImage(data, isMetric);
                InsertPicture(wordDoc, trendPng);

                string wavePng = GenerateWaveformImage(data, isMetric);
                InsertPicture(wordDoc, wavePng);

                string spectrumPng = GenerateSpectrumImage(data, isMetric);
                InsertPicture(wordDoc, spectrumPng);

                // ========== 保存文件 ==========
                wordDoc.SaveAs2(filePath);
                wordDoc.Close();

                // 释放资源
                wordApp.Quit();

                // 清理临时文件
                DeleteTempImage(trendPng);
                DeleteTempImage(wavePng);
                DeleteTempImage(spectrumPng);
            }

            /// <summary>
            /// 生成Word报告（批量导出用）
            /// </summary>
            /// <param name="pointId">测点ID</param>
            /// <param name="data">测点数据</param>
            /// <param name="filePath">保存路径</param>
            /// <param name="isMetric">是否公制单位</param>
            private void GenerateALLWordReport(int pointId, PointData data, string filePath, bool isMetric)
            {
                // Batch version of GenerateWordReport, with a centred title and 1 cm margins. Its
                // finally block releases the COM wrappers even when a step throws.
                Microsoft.Office.Interop.Word.Application wordApp = null;
                Microsoft.Office.Interop.Word.Document wordDoc = null;

                try
                {
                    // 创建Word应用程序实例
                    wordApp = new Microsoft.Office.Interop.Word.Application();
                    Microsoft.Office.Interop.Word.Documents wordDocs = wordApp.Documents;
                    wordDoc = wordDocs.Add();

                    // 设置页边距（单位：厘米）
                    float margin = 1f;
                    wordDoc.PageSetup.TopMargin = wordApp.CentimetersToPoints(margin);
                    wordDoc.PageSetup.BottomMargin = wordApp.CentimetersToPoints(margin);
                    wordDoc.PageSetup.LeftMargin = wordApp.CentimetersToPoints(margin);
                    wordDoc.PageSetup.RightMargin = wordApp.CentimetersToPoints(margin);

                    // ========== 添加标题 ==========
                    Microsoft.Office.Interop.Word.Paragraph titleParagraph = wordDoc.Content.Paragraphs.Add();
                    titleParagraph.Range.Text = $"Report - Point {pointId}";
                    titleParagraph.Range.Font.Bold = 1;
                    titleParagraph.Range.Font.Size = 12;
                    titleParagraph.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                    titleParagraph.Range.InsertParagraphAfter();

                    Microsoft.Office.Interop.Word.Paragraph infoParagraph = wordDoc.Content.Paragraphs.Add();
                    infoParagraph.Range.Text = $"Time：{DateTime.Now:yyyy-MM-dd HH:mm:ss}";
                    infoParagraph.Range.InsertParagraphAfter();

                    // ========== 添加数据表格 ==========
                    InsertDataTable(wordDoc, data, isMetric);

                    // ========== 添加图表 ==========
                    string trendPng = GenerateTrendChartImage(data, isMetric);
                    InsertPicture(wordDoc, trendPng);

                    string wavePng = GenerateWaveformImage(data, isMetric);
                    InsertPicture(wordDoc, wavePng);

                    string spectrumPng = GenerateSpectrumImage(data, isMetric);
                    InsertPicture(wordDoc, spectrumPng);

                    // ========== 保存文件 ==========
                    wordDoc.SaveAs2(filePath);
                    wordDoc.Close();

                    wordApp.Quit();

                    DeleteTempImage(trendPng);
                    DeleteTempImage(wavePng);
                    DeleteTempImage(spectrumPng);
                }
                finally
                {
                    // 释放COM对象
                    if (wordDoc != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDoc);
                    if (wordApp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                    // The forced collection and the wait for finalizers clear any remaining
                    // runtime wrappers that still refer to Word.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                }
            }

            /// <summary>
            /// 创建趋势图模型
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否公制单位</param>
            /// <returns>趋势图模型</returns>
            private PlotModel CreateTrendModel(PointData data, bool isMetric)
            {
                // Plots the quantity last chosen with the Trend button, read from Form1's static
                // trendPhysicalIndex. The values are Value_* as last converted; isMetric affects
                // only the axis label.
                var model = new PlotModel
                {
                    Title = "Trend",
                    TitleFontSize = 12
                };

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Serial" });

                string unit = GetPhysicalUnit(trendPhysicalIndex, isMetric);
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = unit });

                var series = new LineSeries { Color = OxyColors.Green, StrokeThickness = 2, MarkerType = MarkerType.Circle };
                for (int i = 0; i < data.DataRow.Count; i++)
                {
                    switch (trendPhysicalIndex)
                    {
                        case 0: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_A)); break;
                        case 1: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_V)); break;
                        case 2: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_D)); break;
                    }
                }

                model.Series.Add(series);
                return model;
            }

            /// <summary>
            /// 创建波形图模型
            /// </summary>
            /// <param name="pointData">测点数据</param>
            /// <param name="isMetric">是否公制单位</param>
            /// <returns>波形图模型</returns>
            private PlotModel CreateWaveformModel(PointData pointData, bool isMetric)
            {
                // 从WaveList提取时域原始数据
                byte[] firstWaveFrame = pointData.WaveList[0];
                // For a point without wave frames, WaveList[0] throws; in the single-point exports
                // this surfaces as the Export Failed message.
                int physicalUnit = firstWaveFrame[13]; // 物理量单位

                int samplingRateCode = firstWaveFrame[14]; // 采样率编码
                double samplingRate;
                // The rate codes map as in DoWaveAndFFT, so the exported time axis matches the one
                // on screen.
                switch (samplingRateCode)
                {
                    case 0: samplingRate = 500; break;
                    case 1: samplingRate = 1250; break;
                    case 2: samplingRate = 2500; break;
                    case 3: samplingRate = 25000; break;
                    default: samplingRate = 25000; break;
                }

                var model = new PlotModel
                {
                    Title = "Wave",
                    TitleFontSize = 12
                };

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Time（ms）" });

                // 获取物理量名称和单位
                string physicalUnitName = isMetric ? "Acc. (m/s²)" : "Acc. (g)";
                if (physicalUnit == 1)
                {
                    physicalUnitName = isMetric ? "Vel. (mm/s)" : "Vel. (in/s)";
                }
                else if (physicalUnit == 2)
                {
                    physicalUnitName = isMetric ? "Disp. (mm)" : "Disp. (mil)";
                }

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = physicalUnitName });

                var samples = ExtractWaveformSamples(pointData);
                var series = new LineSeries { Color = OxyColors.Blue };
                // Sample spacing in ms; for example, 1250 Hz gives 0.8 ms.
                double timeInterval = 1000.0 / samplingRate;
                for (int i = 0; i < samples.Count; i++)
                    series.Points.Add(new DataPoint(i * timeInterval, samples[i]));
                model.Series.Add(series);

                return model;
            }

            /// <summary>
            /// 创建频谱模型
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否公制单位</param>
            /// <returns>频谱模型</returns>
            private PlotModel CreateSpectrumModel(PointData data, bool isMetric)
            {
                // 从WaveList提取时域原始数据
                var samples = ExtractWaveformSamples(data);
                byte[] firstWaveFrame = data.WaveList[0];
                int physicalUnit = firstWaveFrame[13]; // 取物理量单位
                int samplingRateCode = firstWaveFrame[14]; // 取采样率编码
                double samplingRate;

                switch (samplingRateCode)
                {
                    case 0: samplingRate = 500; break;
                    case 1: samplingRate = 1250; break;
                    case 2: samplingRate = 2500; break;
                    case 3: samplingRate = 25000; break;
                    default: samplingRate = 25000; break;
                }

                // The samples are padded with zeros to exactly 2048 before the FFT, the same size
                // the screen uses.
                if (samples.Count < 2048)
                {
                    // 数据不足，补零到2048
                    while (samples.Count < 2048)
                        samples.Add(0.0);
                }
                else if (samples.Count > 2048)
                {
                    // 数据过长，截取前2048个
                    samples = samples.Take(2048).ToList();
                }

                // 转数组并进行FFT
                double[] fftData = new double[2048];
                Array.Copy(samples.ToArray(), 0, fftData, 0, 2048);
                FFTAnalyzer analyzer = new FFTAnalyzer(2048, samplingRate);
                var (freq, amps) = analyzer.ComputeSpectrum(fftData);

                var model = new PlotModel
                {
                    Title = "FFT",
                    TitleFontSize = 12
                };

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Freq. (Hz)" });

                // 获取物理量名称和单位
                string physicalUnitName = isMetric ? "Acc. (m/s²)" : "Acc. (g)";
                if (physicalUnit == 1)
                {
                    physicalUnitName = isMetric ? "Vel. (mm/s)" : "Vel. (in/s)";
                }
                else if (physicalUnit == 2)
                {
                    physicalUnitName = isMetric ? "Disp. (mm)" : "Disp. (mil)";
                }

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = physicalUnitName });

                var series = new LineSeries { Color = OxyColors.Blue };
                for (int i = 0; i < freq.Length; i++)
                    series.Points.Add(new DataPoint(freq[i], amps[i]));
                model.Series.Add(series);

                return model;
            }

            /// <summary>
            /// 从测点数据中提取波形样本
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <returns>波形样本列表</returns>
            private List<double> ExtractWaveformSamples(PointData data)
            {
                // Same scaling as DoWaveAndFFT: little-endian 16-bit values from frames 1 onward,
                // divided by 9.8, at most 2048 of them.
                List<double> samples = new List<double>();

                // 读取物理量单位
                int physicalUnit = data.WaveList[0][13];

                // 1. 从WaveList提取原始数据（公制基础数据）
                for (int i = 1; i < data.WaveList.Count && samples.Count < 2048; i++)
                {
                    byte[] frame = data.WaveList[i];
                    if (frame != null)
                    {
                        for (int j = 0; j < frame.Length - 1 && samples.Count < 2048; j += 2)
                        {
                            double sample = (short)(frame[j] | (frame[j + 1] << 8)) / 9.8;
                            samples.Add(sample);
                        }
                    }
                }

                // 2. 根据公英制转换数据
                if (!isMetric)
                {
                    // isMetric here is Form1's static field, not the argument the callers
                    // received, so the samples follow the unit in force when the export runs.
                    double conversionFactor = 1.0;

                    // 根据物理量单位类型选择转换系数
                    switch (physicalUnit)
                    {
                        case 0:
                            conversionFactor = MPS2_TO_G;
                            break;
                        case 1:
                            conversionFactor = MMS_TO_IPS;
                            break;
                        case 2:
                            conversionFactor = MM_TO_MIL;
                            break;
                    }

                    // 转换所有数据为英制
                    for (int i = 0; i < samples.Count; i++)
                    {
                        samples[i] = samples[i] * conversionFactor;
                    }
                }
                // 否则（isMetric = true）保持公制数据不变

                return samples;
            }

            /// <summary>
            /// 将PlotModel导出为PNG并保存到指定路径
            /// </summary>
            /// <param name="model">绘图模型</param>
            /// <param name="filePath">保存路径</param>
            private void SavePlotModelToPng(PlotModel model, string filePath)
            {
                using (var fs = File.Create(filePath))
                {
                    // The images are 800 × 500 pixels.
                    var exporter = new PngExporter { Width = 800, Height = 500 };
                    exporter.Export(model, fs);
                }
            }
            #endregion

            #region 批量导出Word

            /// <summary>
            /// 批量导出所有测点数据为Word文档
            /// </summary>
            /// <param name="allPointData">全局测点数据字典</param>
            /// <param name="folderPath">导出文件夹路径（必填）</param>
            public void ExportAllToWord(Dictionary<int, PointData> allPointData, string folderPath = null, IProgress<int> progress = null)
            {
                // Writes one .docx per point that has records, through GenerateALLWordReport. A
                // failure on one point is swallowed and the next point is tried.
                if (folderPath == null)
                    folderPath = Application.StartupPath;

                int totalCount = allPointData.Count;
                int currentIndex = 0;
                int successCount = 0;

                foreach (var kvp in allPointData)
                {
                    try
                    {
                        int pointId = kvp.Key;
                        PointData data = kvp.Value;

                        // ========== 校验数据 ==========
                        if (data.DataRow == null || data.DataRow.Count == 0)
                            continue;

                        // ========== 生成文件名 ==========
                        string filePath = Path.Combine(
                            folderPath,
                            $"Point{pointId}_{DateTime.Now:yyyyMMddHHmmss}.docx"
                        );

                        // ========== 生成报告 ==========
                        GenerateALLWordReport(pointId, data, filePath, isMetric);

                        successCount++;
                    }
                    catch (Exception)
                    {
                        // 避免中断，继续处理其他测点
                        continue;
                    }
                    finally
                    {
                        // 无论成功失败，都触发进度回调
                        currentIndex++;
                        // The finally block also runs for skipped and failed points, so progress
                        // reaches 100 after the last point.
                        int percent = (int)((double)currentIndex / totalCount * 100);
                        progress?.Report(percent);
                    }
                }
            }

            #endregion

            #region 辅助函数

            /// <summary>
            /// 在Word中插入数据表格
            /// </summary>
            /// <param name="doc">Word文档对象</param>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否使用公制单位</param>
            private void InsertDataTable(Microsoft.Office.Interop.Word.Document doc, PointData data, bool isMetric)
            {
                // One header row plus one row per record, in nine columns; Word table cells are
                // addressed from 1.
                int rows = data.DataRow.Count + 1;
                int cols = 9;

                // 插入表格
                Microsoft.Office.Interop.Word.Table table = doc.Tables.Add(
                    doc.Content.Paragraphs.Add().Range, rows, cols);
                table.Borders.Enable = 1;
                table.Range.Font.Size = 11;

                // 获取单位名称（根据公英制）
                string unitA = isMetric ? "m/s²" : "g";
                string unitV = isMetric ? "mm/s" : "in/s";
                string unitD = isMetric ? "mm" : "mil";

                // 表头
                string[] header = { "Serial", "Acc.(" + unitA + ")", "Vel.(" + unitV + ")", "Disp.(" + unitD + ")", "Alarm1", "Alarm2", "Band", "Stat", "Time" };
                for (int i = 0; i < header.Length; i++)
                {
                    table.Cell(1, i + 1).Range.Text = header[i];
                    table.Cell(1, i + 1).Range.Font.Bold = 1;
                }

                // 数据行
                int rowIndex = 2;
                foreach (var row in data.DataRow)
                {
                    table.Cell(rowIndex, 1).Range.Text = row.Index.ToString();
                    // Same number formats as the detail grid: six decimals for acceleration and
                    // velocity, seven for displacement.
                    table.Cell(rowIndex, 2).Range.Text = row.Value_A.ToString("F6");
                    table.Cell(rowIndex, 3).Range.Text = row.Value_V.ToString("F6");
                    table.Cell(rowIndex, 4).Range.Text = row.Value_D.ToString("F7");
                    table.Cell(rowIndex, 5).Range.Text = row.Alarm1WithUnit(isMetric);
                    table.Cell(rowIndex, 6).Range.Text = row.Alarm2WithUnit(isMetric);
                    table.Cell(rowIndex, 7).Range.Text = row.FreqBand;
                    table.Cell(rowIndex, 8).Range.Text = row.Alarm_Stat;
                    table.Cell(rowIndex, 9).Range.Text = row.Time.ToString("yyyy-MM-dd HH:mm:ss");
                    rowIndex++;
                }

                // Fits the table to the page width between the margins.
                table.AutoFitBehavior(Microsoft.Office.Interop.Word.WdAutoFitBehavior.wdAutoFitWindow);
            }

            /// <summary>
            /// 生成趋势图图像
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否使用公制单位</param>
            /// <returns>图像文件路径</returns>
            private string GenerateTrendChartImage(PointData data, bool isMetric)
            {
                // Same series as CreateTrendModel but on a white background, written to a
                // temporary PNG whose path the caller deletes after inserting it.
                var model = new PlotModel
                {
                    Title = "Trend",
                    Background = OxyColors.White,
                };
                model.TitleFontSize = 12;

                // 公英制单位
                string unit;
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Serial" });
                unit = GetPhysicalUnit(trendPhysicalIndex, isMetric);

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = unit });

                var series = new LineSeries { Color = OxyColors.Green, StrokeThickness = 2, MarkerType = MarkerType.Circle };
                for (int i = 0; i < data.DataRow.Count; i++)
                {
                    switch (trendPhysicalIndex)
                    {
                        case 0: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_A)); break;
                        case 1: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_V)); break;
                        case 2: series.Points.Add(new DataPoint(i + 1, data.DataRow[i].Value_D)); break;
                    }
                }
                model.Series.Add(series);

                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                ExportToPng(model, path, 800, 500);
                return path;
            }

            /// <summary>
            /// 生成波形图图像
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否使用公制单位</param>
            /// <returns>图像文件路径</returns>
            private string GenerateWaveformImage(PointData data, bool isMetric)
            {
                // 从WaveList提取时域原始数据
                List<double> samples = new List<double>();
                // Same sample extraction and conversion as ExtractWaveformSamples, except that it
                // uses the isMetric passed in.
                byte[] firstWaveFrame = data.WaveList[0];
                int physicalUnit = firstWaveFrame[13]; // 物理量单位
                int samplingRateCode = firstWaveFrame[14]; // 采样率编码
                double samplingRate;
                double g = 9.8;

                switch (samplingRateCode)
                {
                    case 0: samplingRate = 500; break;
                    case 1: samplingRate = 1250; break;
                    case 2: samplingRate = 2500; break;
                    case 3: samplingRate = 25000; break;
                    default: samplingRate = 25000; break;
                }

                // 从WaveList提取原始数据并转为公制
                for (int i = 1; i < data.WaveList.Count && samples.Count < 2048; i++)
                {
                    byte[] frame = data.WaveList[i];
                    if (frame != null)
                    {
                        for (int j = 0; j < frame.Length - 1 && samples.Count < 2048; j += 2)
                        {
                            double sample = (short)(frame[j] | (frame[j + 1] << 8)) / g;
                            samples.Add(sample);
                        }
                    }
                }

                var model = new PlotModel
                {
                    Title = "Wave",
                    Background = OxyColors.White,
                };
                model.TitleFontSize = 12;

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Time(ms)" });

                // 根据物理量单位类型和公英制确定单位名称
                string physicalUnitName = isMetric ? "Acc. (m/s²)" : "Acc. (g)";

                if (physicalUnit == 1)
                {
                    physicalUnitName = isMetric ? "Vel. (mm/s)" : "Vel. (in/s)";
                }
                else if (physicalUnit == 2)
                {
                    physicalUnitName = isMetric ? "Disp. (mm)" : "Disp. (mil)";
                }

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = physicalUnitName });

                // 根据公英制转换数据
                List<double> displaySamples = samples;

                if (!isMetric)
                {
                    displaySamples = new List<double>();

                    double conversionFactor = 1.0;

                    switch (physicalUnit)
                    {
                        case 0:
                            conversionFactor = MPS2_TO_G;
                            break;
                        case 1:
                            conversionFactor = MMS_TO_IPS;
                            break;
                        case 2:
                            conversionFactor = MM_TO_MIL;
                            break;
                    }

                    foreach (var sample in samples)
                    {
                        displaySamples.Add(sample * conversionFactor);
                    }
                }

                var series = new LineSeries { Color = OxyColors.Blue };
                double timeInterval = 1000.0 / samplingRate;

                // Both lists hold the same number of samples, so either one can bound the loop.
                for (int i = 0; i < samples.Count; i++)
                    series.Points.Add(new DataPoint(i * timeInterval, displaySamples[i]));

                model.Series.Add(series);

                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                ExportToPng(model, path, 800, 500);
                return path;
            }

            /// <summary>
            /// 生成频谱图图像
            /// </summary>
            /// <param name="data">测点数据</param>
            /// <param name="isMetric">是否使用公制单位</param>
            /// <returns>图像文件路径</returns>
            private string GenerateSpectrumImage(PointData data, bool isMetric)
            {
                // 从WaveList提取时域原始数据
                List<double> samples = new List<double>();
                // Spectrum of the converted samples, zero-padded to 2048 points, with the bin
                // spacing set by the rate code in byte 14.
                byte[] firstWaveFrame = data.WaveList[0];
                int physicalUnit = firstWaveFrame[13]; // 物理量单位
                int samplingRateCode = firstWaveFrame[14]; // 采样率编码
                double samplingRate;
                double g = 9.8;


                switch (samplingRateCode)
                {
                    case 0: samplingRate = 500; break;
                    case 1: samplingRate = 1250; break;
                    case 2: samplingRate = 2500; break;
                    case 3: samplingRate = 25000; break;
                    default: samplingRate = 25000; break;
                }

                // 从WaveList提取原始数据并转为公制
                for (int i = 1; i < data.WaveList.Count && samples.Count < 2048; i++)
                {
                    byte[] frame = data.WaveList[i];
                    for (int j = 0; j < frame.Length - 1 && samples.Count < 2048; j += 2)
                    {
                        short rawValue = (short)(frame[j] | (frame[j + 1] << 8));

                        // 原始值/g => m/s²（公制转换）
                        double sample = rawValue / g;
                        samples.Add(sample);
                    }
                }

                // 根据公英制转换数据
                List<double> displaySamples = samples;

                if (!isMetric)
                {
                    displaySamples = new List<double>();

                    double conversionFactor = 1.0;

                    switch (physicalUnit)
                    {
                        case 0:
                            conversionFactor = MPS2_TO_G;
                            break;
                        case 1:
                            conversionFactor = MMS_TO_IPS;
                            break;
                        case 2:
                            conversionFactor = MM_TO_MIL;
                            break;
                    }

                    foreach (var sample in samples)
                    {
                        displaySamples.Add(sample * conversionFactor);
                    }
                }

                // 转换数组并进行FFT（不足2048点补零）
                double[] fftData = new double[2048];
                // Copies at most 2048 samples; the rest of fftData stays zero.
                Array.Copy(displaySamples.ToArray(), 0, fftData, 0, Math.Min(displaySamples.Count, 2048));
                FFTAnalyzer analyzer = new FFTAnalyzer(2048, samplingRate);
                var (freq, amps) = analyzer.ComputeSpectrum(fftData);

                var model = new PlotModel
                {
                    Title = "FFT",
                    Background = OxyColors.White,
                };
                model.TitleFontSize = 12;

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Freq.(Hz)" });

                // 根据物理量单位类型和公英制确定单位名称
                string physicalUnitName = isMetric ? "Acc.(m/s²)" : "Acc.(g)";
                if (physicalUnit == 1)
                {
                    physicalUnitName = isMetric ? "Vel.(mm/s)" : "Vel.(in/s)";
                }
                else if (physicalUnit == 2)
                {
                    physicalUnitName = isMetric ? "Disp.(mm)" : "Disp.(mil)";
                }

                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = physicalUnitName });

                var series = new LineSeries { Color = OxyColors.Blue };
                for (int i = 0; i < freq.Length; i++)
                    series.Points.Add(new DataPoint(freq[i], amps[i]));
                model.Series.Add(series);

                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                ExportToPng(model, path, 800, 500);
                return path;
            }

            /// <summary>
            /// 导出PlotModel为PNG文件
            /// </summary>
            /// <param name="model">绘图模型</param>
            /// <param name="path">保存路径</param>
            /// <param name="width">图片宽度</param>
            /// <param name="height">图片高度</param>
            private void ExportToPng(PlotModel model, string path, int width, int height)
            {
                // Creates the file at path, or overwrites it if it exists.
                using (var fs = File.Create(path))
                {
                    var exporter = new PngExporter { Width = width, Height = height };
                    exporter.Export(model, fs);
                }
            }

            /// <summary>
            /// 将图片插入Word文档
            /// </summary>
            /// <param name="doc">Word文档对象</param>
            /// <param name="imagePath">图片路径</param>
            private void InsertPicture(Microsoft.Office.Interop.Word.Document doc, string imagePath)
            {
                // A missing image is skipped without notice, and the report is still saved without
                // it.
                if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                    return;

                Microsoft.Office.Interop.Word.Paragraph p = doc.Content.Paragraphs.Add();
                Microsoft.Office.Interop.Word.InlineShape shape = p.Range.InlineShapes.AddPicture(imagePath);
                // Word sizes inline shapes in points, so each chart is 500 × 300 pt whatever its
                // 800 × 500 pixel source.
                shape.Width = 500;
                shape.Height = 300;
                p.Range.InsertParagraphAfter();
            }

            /// <summary>
            /// 删除临时图片文件
            /// </summary>
            /// <param name="path">图片路径</param>
            private void DeleteTempImage(string path)
            {
                if (File.Exists(path))
                    File.Delete(path);
            }

            #endregion
        }
        #endregion
    }

}

using System.Runtime.InteropServices;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 友安电子秤对接
    /// </summary>
    public static class YouAnScalesBase
    {
        /// <summary>
        /// 读取电子秤基础信息
        /// nPort:串口号:0代表COM1、1代表COM2  
        /// </summary>
        /// <param name="s">EBalanceInfo</param>
        /// <returns></returns>
        [DllImport("pos_ad_dll.dll", EntryPoint = "read_baseinfo_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern int read_baseinfo(nint s);

        /// <summary>
        /// 读取电子秤实时称重数据
        /// nPort/串口号:0代表COM1、1代表COM2  
        /// </summary>
        /// <param name="s"></param>
        /// STANDARD_STRUCT stan;
        /// int status;
        /// status = read_status(COMNO, &amp;stan);
        /// stan.status 秤反馈的信号状态第一位：稳定标志。1=稳定、0=不稳定第二位：秤只报毛重、无皮重显示;1=无皮重，0=有皮重第三位：秤总显示/error/O1 报，才有此位。1=超过秤最大量程报警第四位：累积称重取数。（USBM15所属）第五位：保留供扩展用      10000000 （USBM15所属）    thirdparty
        /// stan.net_weight净重	数据长度：6个字节, 精度为3位小数，超量程为:7个”9”，出错为:7个”E”，稳定标志     0下降饱和   1稳定   2不稳定
        /// stan.FixSeparator小数点位置	精度分隔符:0h 无小数点，1h=3位小数(0.001)，2h=2位小数(0.01)，3h=1位小数(0.1)
        /// 	    例如：	 3位小数时显示      为1.056，就都显示成    001056
        /// 	 2小数时显示为0.25，就都显示成    0250
        /// 	 3小数时显示为2.8，就都显示成    0028
        /// stan.tare_weight 皮重	值6个字节精度为3位小数，超量程为:7个”9”，出错为:7个”E”
        /// 	数字每一位内存储的16进制数据表示符不为数字，符号表示的为数字	参考【:;&lt;=&gt;?】
        /// 		: = 0
        /// 		; = 1
        /// 		&lt; = 2
        /// 		= = 3
        /// 		&gt; = 4
        /// 		? = 5
        /// stan.endflag
        [DllImport("pos_ad_dll.dll", EntryPoint = "read_standard_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern int read_standard(nint s);

        /// <summary>
        /// 置零
        /// </summary>
        [DllImport("pos_ad_dll.dll", EntryPoint = "send_zero_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern int send_zero();

        /// <summary>
        /// 打开称重显示界面
        /// </summary>
        [DllImport("pos_ad_dll.dll", EntryPoint = "Adpoweron_uan_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern void Adpoweron_uan();

        /// <summary>
        /// 关闭称重显示界面
        /// </summary>
        [DllImport("pos_ad_dll.dll", EntryPoint = "Adpoweroff_uan_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern void Adpoweroff_uan();

        /// <summary>
        /// 关闭电子秤
        /// </summary>
        [DllImport("pos_ad_dll.dll", EntryPoint = "ClosePrinterEx_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern int ClosePrinterEx();

        /// <summary>
        /// 开启电子秤
        /// </summary>
        [DllImport("pos_ad_dll.dll", EntryPoint = "OpenPrinter_stdcall", CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenPrinter();

        /// <summary>
        /// 返回电子秤基础信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EBalanceInfo    //称重基础信息
        {
            /// <summary>
            /// Pack = 1 with no padding, and strings marshal as one byte per char because the
            /// default CharSet is Ansi. The native buffer passed to read_baseinfo must hold 12 + 4
            /// + 4 + 4 + 12 + 4 + 4 + 20 = 64 bytes, read back with Marshal.PtrToStructure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public int[] maxRange;        //最大量程
            public int minRange;          //最小量程
            public int maxTare;           //最大皮重
            public int maxPreTare;        //最大预置皮重
            /// <summary>
            /// Must be exactly 3 ints, like maxRange, or the following fields shift.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public int[] resolution;      //分辨率
            /// <summary>
            /// ByValTStr reserves SizeConst bytes including the terminator, so at most 3 readable
            /// characters fit here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string weightUnit;     //重量单位
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string moneyUnit;      //价格单位
            /// <summary>
            /// The 20-byte field reads back with at most 19 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string systemVersion;  //固件版本
        }

        /// <summary>
        /// 解析电子秤以STANDARD_STRUCT结构体返回的数据
        /// </summary>
        public struct Standard
        {
            /// <summary>
            /// 1个字节的代码(二进位)，表示不同的含义如下：
            /// 第一位：稳定标志。1=稳定、0=不稳定
            /// 第二位：秤上有无东西。1=有，0=无
            /// 第三位：净重还是毛重。1=净重、0=毛重
            /// 第四位：是否超过4秒。1=超过4秒、0=不超过4秒
            /// 第五位：保留供扩展用
            /// </summary>
            public byte status;
            /// <summary>
            /// 数据长度：6个字节, 精度为3位小数，超量程为:7个”9”，出错为:7个”E”
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string net_weight;
            /// <summary>
            /// 精度分隔符:0h 无小数点，1h=3位小数(0.001)，2h=2位小数(0.01)，3h=1位小数(0.1)
            /// 例如：	 3位小数时显示      为1.056，就都显示成    001056
            /// 	 2小数时显示为0.25，就都显示成    0250
            /// 	 3小数时显示为2.8，就都显示成    0028
            /// </summary>
            public char FixSeparator;
            /// <summary>
            /// 	值6个字节精度为3位小数，超量程为:7个”9”，出错为:7个”E”
            /// 	数字每一位内存储的16进制数据表示符不为数字，符号表示的为数字	参考【:;&lt;=&gt;?】
            /// 		: = 0
            /// 		; = 1
            /// 		&lt; = 2
            /// 		= = 3
            /// 		&gt; = 4
            /// 		? = 5
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string tare_weight;
            /// <summary>
            /// Standard has no StructLayout attribute, so it is sequential with default packing.
            /// All fields are single bytes (char marshals as one Ansi byte), giving 1 + 7 + 1 + 7 +
            /// 1 = 17 bytes with no padding. That is the buffer read_standard fills.
            /// </summary>
            public char endflag;
        }
    }
}

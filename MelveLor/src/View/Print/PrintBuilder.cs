/*
 * Gathers one print job (a ready receipt page, template data for a receipt, table change, member,
 * connect or label template, or a ready label page), finds the configured printers bound to the
 * chosen template type, and sends the job to them. Printers whose address parses as an IP address
 * get ESC-style bytes through NetPrinter on a worker thread; the others are local queues printed
 * through XPS, a visual, or a base PrintDocument path chosen by config. For each printer a
 * PrintRecord holds the serialized payload, copies and success count, and can be stored. The
 * static Print(record) later rebuilds a builder from it to reprint only the missing copies on the
 * recorded printer. Print must run first, because it fills the printers field that every other
 * step reads, while PageInfo and PageInfoOfLabel are filled lazily from the template data.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Net;
using System.Drawing.Printing;
using MelveLor.View.Print.Templates;
using System.Printing;
using Newtonsoft.Json;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 打印生成器，可打印购物小票、小票模板数据
    /// </summary>
    public class PrintBuilder
    {

        #region 成员变量

        /// <summary>
        /// Set by Print from GetPrinters and read by the receipt and label paths; it is empty or
        /// stale until Print has run.
        /// </summary>
        private List<PrinterInfo> printers;

        #endregion

        #region 属性

        /// <summary>
        /// 打印机模板数据
        /// </summary>
        public PrinterTemplateData PrinterTemplateData { get; set; }

        /// <summary>
        /// 标签打印机模板数据
        /// </summary>
        public LabelTemplateData LabelTemplateData { get; set; }

        /// <summary>
        /// 转台模板数据
        /// </summary>
        public ChangeTableTemplateData ChangeTableTemplateData { get; set; }

        /// <summary>
        /// 会员打印数据
        /// </summary>
        public MemberTemplateData MemberTemplateData { get; set; }

        /// <summary>
        /// 连台模版数据
        /// </summary>
        public ConnectTemplateData ConnectTemplateData { get; set; }

        /// <summary>
        /// 打印机模板类型
        /// </summary>
        public PrinterTemplateType PrinterTemplateType { get; set; }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int? Copies { get; set; }

        /// <summary>
        /// 区分网络打印机和本地打印机
        /// true 只打印网络打印机    
        /// false 只打印本地打印机
        /// </summary>
        public bool ByIp { get; set; }

        /// <summary>
        /// 小票模板数据
        /// </summary>
        public PageInfo PageInfo { get; set; }

        /// <summary>
        /// 标签小票
        /// </summary>
        public PageInfoOfLabel PageInfoOfLabel { get; set; }

        /// <summary>
        /// 是否记录重打
        /// </summary>
        public bool CanRecord { get; set; } = true;

        /// <summary>
        /// 打印记录
        /// </summary>
        public PrintRecord PrintRecord { get; set; } 

        /// <summary>
        /// 是否是重打
        /// </summary>
        public bool IsPrintRecord { get; private set; }

        #endregion

        #region 公共方法

        /// <summary>
        /// 页面打印
        /// </summary>
        public void Print()
        {
            // The enum member name is the key matched against each printer's bound template list,
            // e.g. "Template_Label".
            printers = GetPrinters(PrinterTemplateType.ToString());

            // With no matching printer nothing is printed and no print record is created.
            if (printers.Count == 0)
                return;

            // The receipt and label branches are independent, so a builder carrying both kinds of
            // data prints both.
            if (PageInfo != null || PrinterTemplateData != null || ChangeTableTemplateData != null || MemberTemplateData != null || ConnectTemplateData != null)
                PrintPageInfo();

            if (PageInfoOfLabel != null || LabelTemplateData != null)
                PrintPageInfoOfLabel();
        }


        /// <summary>
        /// 测试打印
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="text"></param>
        public bool Test(string ip, int port, string text)
        {
            IPAddress address;

            // Empty text returns false before any printer is touched.
            if (string.IsNullOrEmpty(text))
                return false;

            // A value that parses as an IP address is sent to a network printer; any other value
            // is taken as a local printer name.
            if (IPAddress.TryParse(ip, out address))
                return NetPrinter.Instance.Test(ip, port, text);

            //本地打印
            try
            {
                using PrintDocument doc = new PrintDocument();
                // The name is not checked here; an unknown printer surfaces as an exception from
                // Print and is caught below.
                doc.DefaultPageSettings.PrinterSettings.PrinterName = ip;
                doc.PrintPage += new PrintPageEventHandler((sender, e) =>
                  {
                      using var font = new System.Drawing.Font("微软雅黑", 9);
                      e.Graphics.DrawString(text, font, System.Drawing.Brushes.Black, new System.Drawing.PointF(0, 0));
                  });
                doc.PrintController = new StandardPrintController();
                doc.Print();
                // True only means Print returned without throwing, not that paper came out.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false rather than rethrown.
                AppLogger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// 按打印记录重新打印
        /// </summary>
        /// <param name="record"></param>
        public static void Print(PrintRecord record)
        {
            PrinterTemplateType templateType;

            // Code must be the exact enum name that GetPrintRecord stored; an unknown code ends
            // the reprint silently.
            if (!Enum.TryParse<PrinterTemplateType>(record.Code, out templateType))
                return;

            // The private setter of IsPrintRecord is reachable here because this is inside the
            // class; it makes GetPrinters filter to the recorded printer and GetPrintRecord reuse
            // this record.
            PrintBuilder builder = new PrintBuilder()
            {
                PrinterTemplateType = templateType,
                PrintRecord = record,
                IsPrintRecord = true,
            };

            // DataType mirrors GetPrintRecord: 1 means a ready page was stored, 2 means template
            // data. Any other value leaves every payload null, so Print finds printers but prints
            // nothing.
            switch (record.DataType)
            {
                // Label template types store a label page, every other type stores a receipt page.
                case 1:
                    switch (templateType)
                    {
                        case PrinterTemplateType.BQ36_50:
                        case PrinterTemplateType.Template_Label:
                        case PrinterTemplateType.BQ35_100:
                        case PrinterTemplateType.BQ35_30:
                            builder.PageInfoOfLabel = JsonConvert.DeserializeObject<PageInfoOfLabel>(record.PrintData);
                            break;
                        default:
                            builder.PageInfo = JsonConvert.DeserializeObject<PageInfo>(record.PrintData);
                            break;
                    }
                    break;
                // The same template type must map back to the template data class it was
                // serialized from, with the general printer template as the fallback.
                case 2:
                    switch (templateType)
                    {
                        case PrinterTemplateType.Template_Connect:
                            builder.ConnectTemplateData = JsonConvert.DeserializeObject<ConnectTemplateData>(record.PrintData);
                            break;
                        case PrinterTemplateType.Template_Member_Identification:
                            builder.MemberTemplateData = JsonConvert.DeserializeObject<MemberTemplateData>(record.PrintData);
                            break;
                        case PrinterTemplateType.Template_Changetable:
                            builder.ChangeTableTemplateData = JsonConvert.DeserializeObject<ChangeTableTemplateData>(record.PrintData);
                            break;
                        case PrinterTemplateType.Template_Label:
                        case PrinterTemplateType.BQ36_50:
                        case PrinterTemplateType.BQ35_100:
                        case PrinterTemplateType.BQ35_30:
                            builder.LabelTemplateData = JsonConvert.DeserializeObject<LabelTemplateData>(record.PrintData);
                            break;
                        default:
                            builder.PrinterTemplateData = JsonConvert.DeserializeObject<PrinterTemplateData>(record.PrintData);
                            break;
                    }
                    break;
            }

            // Runs the normal routing, which now targets only the recorded printer and the copies
            // that are still missing.
            builder.Print();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 返回打印机列表
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        private List<PrinterInfo> GetPrinters(string templateName)
        {
            var list = new List<PrinterInfo>();

            if (string.IsNullOrEmpty(templateName))
                return list;

            // When this switch is off, printers with an IP address are skipped and only local
            // printers remain.
            bool toggle = DataHelper.GetUserConfigIsEnable("PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen");

            Global.Setting.PrinterModels.ForEach(delegate(CateringKitchenPrinterModel item)
            {

                // Printers are skipped when sv_is_active is true or sv_enabled is false.
                if (item.sv_is_active || !item.sv_enabled) return;

                //是否可打印  
                if (!item.sv_binding_template.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Contains(templateName))
                    return;

                IPAddress address;
                if (!toggle && IPAddress.TryParse(item.sv_printer_ip, out address))
                {
                    return;
                }

                //重打
                if (IsPrintRecord)
                {
                    // On reprint a printer is kept if its id equals a nonzero recorded PrintId, or
                    // if its ip equals the recorded PrinterIp; a PrintId of 0 means only the ip
                    // can match.
                    if ((PrintRecord.PrintId == 0 || item.sv_printer_id != PrintRecord.PrintId) && item.sv_printer_ip != PrintRecord.PrinterIp)
                        return;
                }

                // The port stays a string here; callers convert it with ToObject or int.TryParse.
                list.Add(new PrinterInfo()
                {
                    id = item.sv_printer_id,
                    ip = item.sv_printer_ip,
                    port = item.sv_printer_port,
                    printCount = item.sv_print_count,
                });
            });

            return list;
        }

        /// <summary>
        /// 小票打印
        /// </summary>
        private void PrintPageInfo()
        {
            //网络打印机
            if (ByIp)
            {
                // In this mode local printers are ignored and only the one printer picked in
                // PrintByIp is used.
                PrintByIp();
                return;
            }

            // Entries whose ip does not parse as an IP address are local print queue names.
            var local_printers = printers.Where(m =>
            {
                IPAddress address;
                return !IPAddress.TryParse(m.ip, out address);
            }).ToList();

            if (local_printers.Count > 0)
            {
                //是否使用基础方式打印
                if (DataHelper.GetLocalUseMuduleConfigIsEnabled("Print", "PrintBillWithBase"))
                    PrintToLocalWithBase(local_printers);
                else
                    PrintToLocalWithXPS(local_printers);
            }

            // Whatever is not local is a network printer.
            var net_printers = printers.Except(local_printers).ToList();

            if (net_printers.Count > 0)
            {
                // The page is built on the calling thread before queuing, so the worker only reads
                // a finished PageInfo.
                GetPageInfo();

                ThreadHelper.QueueUserWorkItem(() =>
                {
                    // The bytes are built once and the same buffer is sent to every network
                    // printer.
                    var bytes = new NetPrintBuilder(PageInfo).ToByte();

                    foreach (var p in net_printers)
                    {
                        // A Copies value set on the builder overrides each printer's own
                        // configured count.
                        PrintToNet(p.id, p.ip, p.port.ToObject<int>(), bytes, Copies.HasValue ? Copies.Value : p.printCount);
                    }
                });
            }
        }

        /// <summary>
        /// 通过Ip获取打印机打印
        /// </summary>
        private void PrintByIp()
        {
            int port;
            // The target is matched by PrinterTemplateData's printer id or ip, taking the first
            // hit in the bound printer list.
            var printer = printers.FirstOrDefault(q => q.id == PrinterTemplateData.PrinterId || q.ip == PrinterTemplateData.PrinterIp);
            if (printer == null) return;

            IPAddress address;
            // Both a parsable IP address and a numeric port are required; otherwise nothing is
            // printed.
            if (!IPAddress.TryParse(printer.ip, out address) || !int.TryParse(printer.port, out port))
                return;

            GetPageInfo();

            ThreadHelper.QueueUserWorkItem(() =>
            {
                var bytes = new NetPrintBuilder(PageInfo).ToByte();
                PrintToNet(printer.id, printer.ip, port, bytes, Copies.HasValue ? Copies.Value : printer.printCount);
            });
        }

        /// <summary>
        /// 小票打印
        /// </summary>
        /// <param name="printId"></param>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="bytes"></param>
        /// <param name="count"></param>
        private void PrintToNet(int printId, string ip, int port, byte[] bytes, int count)
        {
            //获取打印记录
            var record = GetPrintRecord(count);

            //非重打时记录打印机信息
            if (!IsPrintRecord)
            {
                // Only a new record takes this printer's details; a reprint keeps the target it
                // already holds.
                record.PrintId = printId;
                record.PrinterIp = ip;
                record.PrinterPort = port;
            }

            // CanRecord is passed on so the record is stored only when recording is wanted.
            NetPrinter.Instance.PrintThenRecord(record, bytes, CanRecord);
        }

        /// <summary>
        /// 创建小票
        /// </summary>
        private void GetPageInfo()
        {
            // An existing PageInfo wins; otherwise the first non-null source in this order is
            // converted.
            if (PageInfo != null) return;

            if (PrinterTemplateData != null)
                //打印模板数据转换
                PageInfo = PrinterTemplateData.ToTemplate(PrinterTemplateType);
            else if (ChangeTableTemplateData != null)
                //打印机转台模板数据转换
                PageInfo = ChangeTableTemplateData.ToChangeTableTemplete();
            else if (MemberTemplateData != null)
                //打印机会员模板数据转换
                PageInfo = MemberTemplateData.ToTopUpTemplete();
            else if (ConnectTemplateData != null)
                PageInfo = ConnectTemplateData.ToConnectTemplete(false, !Global.Setting.IsCatering);
        }

        /// <summary>
        /// 生成打印记录
        /// </summary>
        /// <returns></returns>
        private PrintRecord GetPrintRecord(int count)
        {
            // A reprint returns the same record object for every printer, so count is ignored and
            // Success adds up on that one object.
            if (IsPrintRecord)
                return PrintRecord;

            //重打数据
            var record = new Selvania.Model.PrintRecord()
            {
                Name = PrinterTemplateType.GetName(),
                Code = PrinterTemplateType.ToString(),
                Copies = count,
                CreatedDate = DateTime.Now,
                Creator = Global.Setting.UserInfo.user_id,
                UserId = Global.Setting.UserInfo.user_id
            };

            // Template data is checked before the ready pages, so even after GetPageInfo has
            // filled PageInfo, the record keeps the template data with DataType 2.
            if (PrinterTemplateData != null)
            {
                // DefaultValueHandling.Ignore leaves out properties that hold their default
                // values, which come back as defaults when the record is deserialized for reprint.
                record.PrintData = JsonConvert.SerializeObject(PrinterTemplateData,
                    new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 2;
            }
            else if (ChangeTableTemplateData != null)
            {
                record.PrintData = JsonConvert.SerializeObject(ChangeTableTemplateData,
                    new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 2;
            }
            else if (MemberTemplateData != null)
            {
                record.PrintData = JsonConvert.SerializeObject(MemberTemplateData,
                    new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 2;
            }
            else if (ConnectTemplateData != null)
            {
                record.PrintData = JsonConvert.SerializeObject(ConnectTemplateData,
                    new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 2;
            }
            else if (LabelTemplateData != null)
            {
                record.PrintData = JsonConvert.SerializeObject(LabelTemplateData,
                   new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 2;
            }
            else if (PageInfo != null)
            {
                // A ready page is stored as DataType 1, which the reprint path deserializes
                // straight back into PageInfo or PageInfoOfLabel.
                record.PrintData = JsonConvert.SerializeObject(PageInfo,
                   new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 1;
            }
            else if (PageInfoOfLabel != null)
            {
                record.PrintData = JsonConvert.SerializeObject(PageInfoOfLabel,
                   new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

                record.DataType = 1;
            }

            //打印模式
            switch (PrinterTemplateType)
            {
                // PrintMode 0 is given to the label template types, 1 to the member, enter and
                // exit types listed next, and 2 to every other type.
                case PrinterTemplateType.Template_Label:
                case PrinterTemplateType.BQ36_50:
                case PrinterTemplateType.BQ35_100:
                case PrinterTemplateType.BQ35_30:
                    record.PrintMode = 0;
                    break;
                case PrinterTemplateType.Template_Member_OpenCard:
                case PrinterTemplateType.Template_Enter:
                case PrinterTemplateType.Template_Exit:
                case PrinterTemplateType.Template_Member_Consumption:
                case PrinterTemplateType.Template_Member_Refund:
                case PrinterTemplateType.Template_Member_Point:
                case PrinterTemplateType.Template_Member_TopUp:
                case PrinterTemplateType.Template_Member_ToDay_Info:
                case PrinterTemplateType.Template_Member_Day_Result:
                    record.PrintMode = 1;
                    break;
                default:
                    record.PrintMode = 2;
                    break;
            }
            return record;
        }

        /// <summary>
        /// 小票打印
        /// </summary>
        /// <param name="local_printers"></param>
        private void PrintToLocalWithXPS(List<PrinterInfo> local_printers)
        {
            GetPageInfo();

            // One FlowDocument and paginator are built once and shared by every local printer in
            // the loop.
            FlowDocument doc = PageInfo.ToFlowDocument();
            DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;

            foreach (var p in local_printers)
            {
                //获取打印记录
                int count = Copies.HasValue ? Copies.Value : p.printCount;
                // A new record is made per printer here, unless this is a reprint.
                var record = GetPrintRecord(count);
                if (!IsPrintRecord)
                {
                    record.PrintId = p.id;
                    record.PrinterIp = p.ip;
                    record.PrinterPort = p.port.ToObject<int>();
                }

                //离线打印未完成的打印份数
                count = record.Copies - record.Success;

                //xps打印
                PrintQueue queue = PrintHelper.GetPrintQueue(p.ip, count);
                // Without a queue the printer is skipped and no record is saved for it.
                if (queue == null)
                    continue;

                // The result comes back later through the callback, so the record is updated and
                // stored only once printing finishes.
                PrintHelper.PrintAsync(doc, queue, (flag) =>
                {
                    // Success grows only on a true result, but the record is still stored on
                    // failure when CanRecord is set.
                    if (flag) record.Success += count;
                    if (CanRecord) NetPrinter.Instance.AddOrUpdateRecord(record);
                });
            }
        }

        /// <summary>
        /// 小票打印
        /// </summary>
        /// <param name="local_printers"></param>
        private void PrintToLocalWithBase(List<PrinterInfo> local_printers)
        {
            GetPageInfo();

            // The whole loop runs on one worker thread, so printers are served one after another
            // off the calling thread.
            ThreadHelper.QueueUserWorkItem(() =>
            {
                foreach (var p in local_printers)
                {
                    //获取打印记录
                    int copies = Copies.HasValue ? Copies.Value : p.printCount;
                    var record = GetPrintRecord(copies);
                    if (!IsPrintRecord)
                    {
                        record.PrintId = p.id;
                        record.PrinterIp = p.ip;
                        record.PrinterPort = p.port.ToObject<int>();
                    }

                    //离线打印未完成的打印份数
                    copies = record.Copies - record.Success;

                    //base打印
                    PrintQueue queue = PrintHelper.GetPrintQueue(p.ip, copies);
                    if (queue == null)
                        continue;

                    // The copy count is cast to short for the builder; the page is rendered again
                    // for each printer.
                    if (new PageInfoToPrintDocumentBuilder(PageInfo).Print(queue.FullName, (short)copies)) record.Success += copies;
                    if (CanRecord) NetPrinter.Instance.AddOrUpdateRecord(record);
                }
            });
        }

        /// <summary>
        /// 标签打印
        /// </summary>
        private void PrintPageInfoOfLabel()
        {
            var local_printers = printers.Where(m =>
            {
                IPAddress address;
                return !IPAddress.TryParse(m.ip, out address);
            }).ToList();

            // Labels go only to local printers; network printers bound to a label template are
            // ignored.
            if (local_printers.Count == 0)
                return;

            // A local config flag chooses the PrintDocument-based label path over the visual one.
            if (DataHelper.GetLocalUseMuduleConfigIsEnabled("Print", "PrintLabelWithBase"))
                PrintLabelWithBase(local_printers);
            else
                PrintLabelWithVisual(local_printers);
        }


        /// <summary>
        /// 标签打印
        /// </summary>
        /// <param name="local_printers"></param>
        private void PrintLabelWithBase(List<PrinterInfo> local_printers)
        {
            // The label page is built from LabelTemplateData on the calling thread before the work
            // is queued.
            if (PageInfoOfLabel == null)
                PageInfoOfLabel = LabelTemplateData.ToTemplate(PrinterTemplateType);

            ThreadHelper.QueueUserWorkItem(() =>
            {
                foreach (var p in local_printers)
                {
                    //获取打印记录
                    int copies = Copies.HasValue ? Copies.Value : p.printCount;
                    var record = GetPrintRecord(copies);
                    if (!IsPrintRecord)
                    {
                        record.PrintId = p.id;
                        record.PrinterIp = p.ip;
                        record.PrinterPort = p.port.ToObject<int>();
                    }

                    //离线未打印的打印份数
                    copies = record.Copies - record.Success;

                    //base打印
                    PrintQueue queue = PrintHelper.GetPrintQueue(p.ip, copies);
                    if (queue == null)
                        continue;

                    // Success is credited only when the document builder reports success.
                    if (new PageInfoOfLabelToPrintDocumentBuilder(PageInfoOfLabel).Print(queue.FullName, (short)copies)) record.Success += copies;
                    if (CanRecord) NetPrinter.Instance.AddOrUpdateRecord(record);
                }
            });
        }

        /// <summary>
        /// 标签打印
        /// </summary>
        /// <param name="local_printers"></param>
        private void PrintLabelWithVisual(List<PrinterInfo> local_printers)
        {
            // The conversion runs only when no ready label page was supplied.
            if (PageInfoOfLabel == null)
                PageInfoOfLabel = LabelTemplateData.ToTemplate(PrinterTemplateType);

            // One label visual is built and reused for every local printer.
            TemplateOfLabel template = new TemplateOfLabel(PageInfoOfLabel);

            foreach (var p in local_printers)
            {
                //获取打印记录
                int copies = Copies.HasValue ? Copies.Value : p.printCount;
                var record = GetPrintRecord(copies);
                if (!IsPrintRecord)
                {
                    record.PrintId = p.id;
                    record.PrinterIp = p.ip;
                    record.PrinterPort = p.port.ToObject<int>();
                }

                //离线打印未完成的打印份数
                copies = record.Copies - record.Success;

                //xps打印
                PrintQueue queue = PrintHelper.GetPrintQueue(p.ip, copies);
                if (queue == null)
                    continue;

                // This call runs on the calling thread and its boolean result decides whether the
                // copies count as printed.
                if (template.Print(queue)) record.Success += copies;
                if (CanRecord) NetPrinter.Instance.AddOrUpdateRecord(record);
            }
        }

        #endregion
    }
}

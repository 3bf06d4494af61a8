/*
 * Backs the print settings page: DisplayCommand replaces Display with a newly built view, either a
 * template editor or a printer list for one printer type. FrontTemplates keeps the enum values
 * from 换台单 upward plus any whose name contains Kitchen. It then puts the 换台单-and-later group
 * first, since OrderBy places false before true and keeps order within each group. Finally it
 * keeps the first value for each GetName result. LabelTemplates is a fixed list that decides which
 * editor a template type opens.
 */
using MelveLor.Command;
using MelveLor.View.Print;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 打印设置控制器：按选中的页签显示打印机设置或模板编辑
    /// </summary>
    public sealed class PrintMainController : ViewModelBase
    {
        #region  命令

        /// <summary>
        /// 显示命令：参数为页签名称或打印模板类型
        /// </summary>
        public ICommand DisplayCommand
        { get; private set; }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // The raw parameter is passed on unchanged, so XAML can bind either a
            // PrinterTemplateType value or a tab name string.
            DisplayCommand = new DelegateCommand(obj => DisplayExecute(obj));
        }

        #endregion

        #region  模板

        /// <summary>
        /// 小票模板（模板编辑所用的类型）：模板按名称存取，每个名称列一次；中文的类型之后是厨房打印的各单
        /// </summary>
        public List<PrinterTemplateType> FrontTemplates { get; } = Enum.GetValues(typeof(PrinterTemplateType)).Cast<PrinterTemplateType>()
            .Where(q => q >= PrinterTemplateType.换台单 || q.ToString().Contains("Kitchen")).OrderBy(q => q < PrinterTemplateType.换台单)
            .GroupBy(q => q.GetName()).Select(q => q.First()).ToList();

        /// <summary>
        /// 标签模板
        /// </summary>
        public List<PrinterTemplateType> LabelTemplates { get; } = new List<PrinterTemplateType>
        {
            PrinterTemplateType.Label, PrinterTemplateType.LabelDemo, PrinterTemplateType.FoodLabel, PrinterTemplateType.DishLabel,
            PrinterTemplateType.Template_Label, PrinterTemplateType.BQ36_50, PrinterTemplateType.BQ35_100, PrinterTemplateType.BQ35_30
        };

        #endregion

        #region  显示

        // 显示
        private FrameworkElement display;

        /// <summary>
        /// 显示
        /// </summary>
        public FrameworkElement Display
        {
            get { return display; }
            set { this.Set(ref display, value, q => q.Display, true); }
        }

        // 显示：前台、厨房打印机为打印机类型 0、1
        private void DisplayExecute(object obj)
        {
            // A type in LabelTemplates opens the label editor and any other template type opens
            // the front editor. The two strings 前台设置 and 厨房设置 open printer settings, and any other
            // parameter leaves Display unchanged. A new view is built on every click.
            if (obj is PrinterTemplateType type)
                Display = LabelTemplates.Contains(type) ? new PrintTemplateOfLabel(type) : (FrameworkElement)new PrintTemplateOfFront(type);
            else if ("前台设置".Equals(obj))
                Display = new PrinterSetting(0);
            else if ("厨房设置".Equals(obj))
                Display = new PrinterSetting(1);
        }

        #endregion
    }
}

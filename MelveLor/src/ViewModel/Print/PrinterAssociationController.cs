/*
 * Assigns top-level product categories to one printer. On load, a worker reads the local
 * PrinterAssociation rows for that printer. The dispatcher then builds one string-keyed dictionary
 * per category with Name, Id and IsSelected, marked selected when its OnlineId appears in any row.
 * Select recomputes the check-all flag, and select-all pushes that flag into every row. Save sends
 * the checked category ids to PrintService.RapidSetProcut. On success it raises Exiting and starts
 * the printer-association sync. The keys "Name", "Id" and "IsSelected" are read back by later
 * steps, so they must stay consistent.
 */
using MelveLor.Command;
using MelveLor.View.Controls;
using Selvania.Common;
using Selvania.Model;
using Selvania.Model.Map;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 打印机关联控制器
    /// </summary>
    public sealed class PrinterAssociationController : ViewModelBase
    {
        #region  变量

        // 分类列表
        private List<Dictionary<string, object>> categoryList = new List<Dictionary<string, object>>();
        // 是否全选
        private bool isAllSelected;
        // 打印机ID
        int printerId;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="printerId">打印机ID</param>
        public PrinterAssociationController(int printerId)
        {
            // This id filters the loaded associations and is sent with every saved category.
            this.printerId = printerId;
        }

        #endregion

        #region  命令

        /// <summary>
        /// 选择命令
        /// </summary>
        public ICommand SelectCommand
        { get; private set; }

        /// <summary>
        /// 选择所有命令
        /// </summary>
        public ICommand SelectAllCommand
        { get; private set; }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        { get; private set; }

        /// <summary>
        /// 退出命令
        /// </summary>
        public ICommand ExitCommand
        { get; private set; }

        #endregion

        #region  初始化

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            SelectCommand = new DelegateCommand(obj => SelectExecute());
            SelectAllCommand = new DelegateCommand(obj => SelectAllExecute());
            SaveCommand = new DelegateCommand(obj => SaveExecute());
            ExitCommand = new DelegateCommand(obj => ExitExecute());
        }

        #endregion

        #region  加载

        /// <summary>
        /// 当窗口加载时
        /// </summary>
        protected override void LoadedExecute(object obj)
        {
            base.LoadedExecute(obj);
            ThreadHelper.CreateThread(() =>
            {
                List<PrinterAssociation> associations = null;
                // The query is materialized with ToList inside the using block, so the results
                // outlive the disposed context.
                using (var context = new DataBase())
                {
                    // Only rows that are not deleted, belong to this printer and have a non-empty
                    // CategoryIdJson are kept.
                    associations = context.Set<PrinterAssociation>().Where(q => !q.IsDeleted && q.PrinterId == printerId && !string.IsNullOrEmpty(q.CategoryIdJson)).ToList();
                }
                DispatcherHelper.Invoke(() =>
                {
                    List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                    // Only categories with ParentId 0 are listed.
                    List<ProductCategory> categories = Global.Setting.ProductCategories.Where(q => q.ParentId == 0).ToList();
                    foreach (var category in categories)
                    {
                        // The comma list is split and compared element by element. For example,
                        // "3,12" gives "3" and "12", so OnlineId 12 matches but OnlineId 1 does
                        // not.
                        var isSelected = associations.Any(q => q.CategoryIdJson.Split(',').Contains(category.OnlineId.ToString()));
                        list.Add(new Dictionary<string, object>
                        {
                            { "Name", category.Name},
                            { "Id",category.OnlineId },
                            { "IsSelected", isSelected }
                        });
                    }
                    this.CategoryList = list;
                    // All returns true on an empty list, so with no top-level categories the
                    // check-all flag starts as true.
                    this.IsAllSelected = this.CategoryList.All(q => (bool)q["IsSelected"]);
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);

        }

        #endregion

        #region  打印机关联

        // 选择
        private void SelectExecute()
        {
            // Run after a single row is toggled, so check-all becomes true only when every row is
            // selected.
            this.IsAllSelected = this.CategoryList.All(q => (bool)q["IsSelected"]);
        }
        // 选择所有
        private void SelectAllExecute()
        {
            // Copying into a new list gives the setter a different instance to assign. The
            // dictionaries themselves are shared, so the flag changes apply to the same row
            // objects.
            var temp = this.CategoryList.ToList();
            temp.ForEach(item => item["IsSelected"] = IsAllSelected);
            this.CategoryList = temp;
        }
        // 保存
        private void SaveExecute()
        {
            // With nothing selected, the user is prompted and nothing is sent.
            var categorys = this.CategoryList.Where(q => (bool)q["IsSelected"]).ToList();
            if (categorys.Count == 0)
            {
                TextPrompt.Show(TipSelectCategory, 1000);
                return;
            }
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var list = new List<RapidSetProcutCategoryModel>();
                foreach (var item in categorys)
                {
                    list.Add(new RapidSetProcutCategoryModel()
                    {
                        ProcutCategoryId = item["Id"].ToObject<int>(),
                        user_id = Global.Setting.UserInfo.user_id,
                        sv_printer_id = printerId
                    });
                }
                var model = new RapidSetProcutModel()
                {
                    ProcutCategoryList = list,
                    sv_printer_id = printerId,
                    user_id = Global.Setting.UserInfo.user_id
                };
                // The request is authorized with the global token and carries the user and printer
                // ids both per item and on the outer model.
                var result = Selvania.DAL.PrintService.RapidSetProcut(Selvania.Common.Global.Setting.Token, model);
                DispatcherHelper.Invoke(() =>
                {
                    // The dialog is closed before the cancel check. A cancel only suppresses the
                    // failure prompt, while success still prompts, exits and syncs.
                    loading.Close();
                    if (!result.IsSucc) { if (!loading.IsCancel) TextPrompt.Show(result.Msg, 1000); return; }
                    TextPrompt.Show(TipSucc, 1000);
                    // Exiting is raised before the printer-association sync starts.
                    ExitExecute();
                    //快速按类别分配打印机；同步
                    MelveLor.View.More.Synchronize.DataSynchronize.Instance.SyncPrinterAssociation.Begin(null);
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }
        // 退出
        private void ExitExecute()
        {
            // If no handler is attached to Exiting, exiting does nothing.
            Exiting?.Invoke();
        }

        #endregion

        #region  属性

        /// <summary>
        /// 分类列表
        /// </summary>
        public List<Dictionary<string, object>> CategoryList
        {
            get { return categoryList; }
            set { this.Set(ref categoryList, value, q => q.CategoryList, true); }
        }
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set { this.Set(ref isAllSelected, value, q => q.IsAllSelected, true); }
        }
        #endregion
        #region  事件
        /// <summary>
        /// 退出
        /// </summary>
        public Action Exiting
        { get; set; }
        #endregion
    }
}

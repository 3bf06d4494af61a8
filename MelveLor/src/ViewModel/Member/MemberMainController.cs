/*
 * Backs the member management page: a paged list filtered by search text and by a tab that
 * switches to birthday members. Every query goes through Load, which captures the page, text and
 * tab on the UI thread, and then queries and updates the member sync object on a pool thread. It
 * then marshals Count and Members back. Setting PageIndex to a new positive value loads that page.
 * Reload, used by the search, tab and new-member commands, returns to page one with a single load.
 */
namespace MelveLor.ViewModel.Member
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Selvania.Common;
    using MelveLor.Command;
    using MelveLor.View.Controls;
    using MelveLor.View.Member;
    using MelveLor.View.More.Synchronize;

    /// <summary>
    /// 会员管理控制器
    /// </summary>
    public sealed class MemberMainController : ViewModelBase
    {
        /// <summary>
        /// 选项卡：会员列表 / 生日会员（本月生日）
        /// </summary>
        private string display;
        public string Display
        {
            get { return display; }
            set { Set(ref display, value, q => q.Display); }
        }
        /// <summary>
        /// 搜索文本（卡号、姓名、手机）
        /// </summary>
        private string search;
        public string Search
        {
            get { return search; }
            set { Set(ref search, value, q => q.Search); }
        }
        /// <summary>
        /// 当前页的会员
        /// </summary>
        private List<Selvania.Model.Member> members;
        public List<Selvania.Model.Member> Members
        {
            get { return members; }
            set { Set(ref members, value, q => q.Members); }
        }
        /// <summary>
        /// 会员总数
        /// </summary>
        private int count;
        public int Count
        {
            get { return count; }
            set { Set(ref count, value, q => q.Count); }
        }
        /// <summary>
        /// 页码：分页控件在总数变化时把它置回 1（没有会员时为 0，不加载）
        /// </summary>
        private int pageIndex = 1;
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                // Load runs only when Set returns true and the new page is positive, so setting 0
                // never queries.
                if (Set(ref pageIndex, value, q => q.PageIndex) && value > 0)
                    Load();
            }
        }
        public int PageSize { get; } = 20;

        /// <summary>
        /// 选项卡命令
        /// </summary>
        public ICommand DisplayCommand { get; private set; }
        /// <summary>
        /// 新增会员命令
        /// </summary>
        public ICommand NewCommand { get; private set; }
        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand { get; private set; }
        /// <summary>
        /// 会员详情命令
        /// </summary>
        public ICommand InfoCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            DisplayCommand = new DelegateCommand(obj => DisplayExecute(obj as string));
            NewCommand = new DelegateCommand(obj => NewExecute());
            SearchCommand = new DelegateCommand(obj => Reload());
            InfoCommand = new DelegateCommand(obj => new MemberInfo((Selvania.Model.Member)obj).Show());
        }

        private void DisplayExecute(string name)
        {
            Display = name;
            Reload();
        }

        /// <summary>
        /// 新增会员，保存后重新加载列表
        /// </summary>
        private void NewExecute()
        {
            new NewMember() { Completed = member => Reload() }.Show();
        }

        /// <summary>
        /// 从第一页重新加载
        /// </summary>
        private void Reload()
        {
            // From another page, setting PageIndex to 1 loads through the setter, so Load is not
            // also called here; on page 1 it is called directly.
            if (PageIndex == 1) Load();
            else PageIndex = 1;
        }

        /// <summary>
        /// 后台加载当前页（同时更新会员缓存）
        /// </summary>
        private void Load()
        {
            // Values are copied into locals before queuing so the worker uses the state at click
            // time; birthday is 1 only for the 生日会员 tab, and any other or null Display gives 0.
            int index = PageIndex, birthday = Display == "生日会员" ? 1 : 0;
            string text = Search;
            ThreadHelper.QueueUserWorkItem(() =>
            {
                var result = DataSynchronize.Instance.SyncMember.GetAndUpdate(index, PageSize, text, birthday);
                // Results are applied on the dispatcher because Count and Members are bound to the
                // UI; a failed query shows its message and leaves the previous page in place.
                DispatcherHelper.Invoke(() =>
                {
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg);
                        return;
                    }
                    // Item1 is the total member count used by the pager, and Item2 holds the
                    // members of the requested page.
                    Count = result.Data.Item1;
                    Members = result.Data.Item2;
                });
            });
        }
    }
}

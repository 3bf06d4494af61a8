/*
 * Backs a member picker window with incremental loading. It holds the search text, the members
 * loaded so far and the page to request next, while searching itself is handed to the window's
 * Refresh. Picking a member passes it to the window's Picked callback and then closes the window.
 */
namespace MelveLor.ViewModel.Member
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using MelveLor.Command;
    using MelveLor.View.Member;

    /// <summary>
    /// 选择会员控制器
    /// </summary>
    public sealed class MemberPickerController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MemberPickerController(MemberPicker element)
        {
            this.element = element;
        }

        private MemberPicker element;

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
        /// 已加载的会员
        /// </summary>
        private ObservableCollection<Selvania.Model.Member> members = new ObservableCollection<Selvania.Model.Member>();
        public ObservableCollection<Selvania.Model.Member> Members
        {
            get { return members; }
            set { Set(ref members, value, q => q.Members); }
        }
        public int PageSize { get; } = 20;
        /// <summary>
        /// 下一页：未加载完时已加载数是 PageSize 的整数倍，40 条时为第 3 页
        /// </summary>
        public int PageIndexOfNext
        {
            // With PageSize 20: 0 loaded gives ceil(1/20) = 1, 20 gives ceil(21/20) = 2, and 40
            // gives 3; a partial count such as 25 also gives 2. The property raises no change
            // notification when Members grows.
            get { return (int)Math.Ceiling((double)(Members.Count + 1) / PageSize); }
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand { get; private set; }
        /// <summary>
        /// 选中命令
        /// </summary>
        public ICommand PickCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // Search only calls the window's Refresh; this class neither queries nor clears
            // Members itself.
            SearchCommand = new DelegateCommand(obj => element.Refresh());
            PickCommand = new DelegateCommand(obj => PickExecute((Selvania.Model.Member)obj));
            CloseCommand = new DelegateCommand(obj => element.Close());
        }

        private void PickExecute(Selvania.Model.Member member)
        {
            // Picked may be unset; the window closes in either case, after the callback has run.
            element.Picked?.Invoke(member);
            element.Close();
        }
    }
}

/*
 * Member form layer for adding, editing or reissuing a card. The mode and member go to
 * NewMemberController, which is the data context, and the view is opened and closed as a layer on
 * AppMain. Completed is the member handed back after a successful save.
 */
using System;
using System.Windows.Controls;
using MelveLor.View.Login;
using MelveLor.ViewModel.Member;

namespace MelveLor.View.Member
{
    /// <summary>
    /// 新增会员、修改会员资料、会员补卡
    /// </summary>
    public partial class NewMember : UserControl
    {
        /// <param name="mode">执行模式（0新增,1修改,2补卡）</param>
        /// <param name="member">会员（修改或补卡时必须提供）</param>
        public NewMember(int mode = 0, Selvania.Model.Member member = null)
        {
            InitializeComponent();
            DataContext = new NewMemberController(this, mode, member);
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        /// <summary>
        /// 保存成功后收到（缓存中的）会员
        /// </summary>
        public Action<Selvania.Model.Member> Completed { get; set; }
    }
}

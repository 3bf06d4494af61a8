/*
 * Detail overlay for one Selvania.Model.Member. The constructor binds a MemberInfoController built
 * from this view and the member, then opens on the summary section. Show and Close add and remove
 * the control as a layer on AppMain.Instance.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using Microsoft.Win32;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using Selvania.Model.Map;
using MelveLor.View.Controls;
using MelveLor.View.Keyboard;
using MelveLor.View.Login;
using MelveLor.ViewModel.Member;

namespace MelveLor.View.Member
{
    /// <summary>
    /// 会员详情
    /// </summary>
    public partial class MemberInfo : UserControl
    {
        public MemberInfo(Selvania.Model.Member member)
        {
            InitializeComponent();

            var controller = new MemberInfoController(this, member);
            this.DataContext = controller;

            // The radio and the display command both select the summary section, so the view opens
            // on it with the matching tab checked.
            radio_summary.IsChecked = true;
            controller.DisplayCommand.Execute("会员概要");
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }
    }
}

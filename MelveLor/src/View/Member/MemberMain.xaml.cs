/*
 * Member management screen. The constructor binds a MemberMainController, checks the list radio
 * and runs the display command for the member list, so the screen opens on that section. The
 * routed New command is passed on to the controller's NewCommand with its parameter.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using Microsoft.Win32;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
    /// 会员管理
    /// </summary>
    public partial class MemberMain : UserControl
    {
        /// <summary>
        /// Kept as a field so New_Executed can still reach the controller after construction.
        /// </summary>
        MemberMainController controller;

        public MemberMain()
        {
            InitializeComponent();

            DataContext = controller = new MemberMainController();
            radio_list.IsChecked = true;
            controller.DisplayCommand.Execute("会员列表");
        }

        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            controller.NewCommand.Execute(e.Parameter);
        }
    }
}

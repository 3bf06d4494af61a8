/*
 * Coupon search overlay. The constructor builds the XAML tree and binds a CouponSearcherController
 * that is handed this view, and Show and Close add the control to and remove it from
 * AppMain.Instance's layers. Callers set Confirm and Verify before Show, and the controller,
 * holding the view, can reach both.
 */
using System;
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
    /// 优惠券搜索
    /// </summary>
    public partial class CouponSearcher : UserControl
    {
        public CouponSearcher()
        {
            InitializeComponent();

            DataContext = new CouponSearcherController(this);
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        public Action<CouponModel> Confirm { get; set; }

        /// <summary>
        /// Caller-set check on a coupon, whose ResultInfo carries success and a message.
        /// </summary>
        public Func<CouponModel, ResultInfo<bool>> Verify { get; set; }
    }
}

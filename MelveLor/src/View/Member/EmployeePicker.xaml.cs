/*
 * Employee selection overlay. The constructor builds the XAML tree and binds an
 * EmployeePickerController that is given this view, and Show and Close add and remove the control
 * as a layer on AppMain.Instance. The caller sets Picked before Show to receive the chosen
 * Employee, and the controller, holding the view, can reach that hook.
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
    /// 选择员工
    /// </summary>
    public partial class EmployeePicker : UserControl
    {
        public EmployeePicker()
        {
            InitializeComponent();

            DataContext = new EmployeePickerController(this);
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        public Action<Employee> Picked { get; set; }
    }
}

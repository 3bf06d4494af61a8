/*
 * Backs an employee picker window: on load it asks the employee sync object for its list, either
 * cached or fetched from the server, and exposes it through Employees for binding. Picking an
 * employee passes it to the window's Picked callback and then closes the window; closing without a
 * pick invokes nothing.
 */
namespace MelveLor.ViewModel.Member
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Selvania.Model;
    using MelveLor.Command;
    using MelveLor.View.Controls;
    using MelveLor.View.Member;
    using MelveLor.View.More.Synchronize;

    /// <summary>
    /// 选择员工控制器
    /// </summary>
    public sealed class EmployeePickerController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public EmployeePickerController(EmployeePicker element)
        {
            this.element = element;
        }

        private EmployeePicker element;

        /// <summary>
        /// 员工
        /// </summary>
        private List<Employee> employees;
        public List<Employee> Employees
        {
            get { return employees; }
            set { Set(ref employees, value, q => q.Employees); }
        }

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
            // The command parameter is cast straight to Employee, so the binding must pass the
            // clicked Employee item or the cast throws.
            PickCommand = new DelegateCommand(obj => PickExecute((Employee)obj));
            CloseCommand = new DelegateCommand(obj => element.Close());
        }

        /// <summary>
        /// 加载时：缓存中的员工，未同步过时从服务器获取
        /// </summary>
        protected override void LoadedExecute(object obj)
        {
            base.LoadedExecute(obj);
            DataSynchronize.Instance.SyncEmployee.GetOrSync(result =>
            {
                // On failure the server message is shown and Employees keeps its previous value,
                // which is null before any successful load.
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg);
                    return;
                }
                Employees = result.Data;
            });
        }

        private void PickExecute(Employee employee)
        {
            // Picked may be unset; the window closes either way, after the callback has run.
            element.Picked?.Invoke(employee);
            element.Close();
        }
    }
}

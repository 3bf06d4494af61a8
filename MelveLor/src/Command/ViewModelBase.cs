/*
 * Base view model that builds its commands by calling the virtual InitCommand from its
 * constructor. Overrides therefore run before a derived constructor's body, so commands built
 * there should read fields only when they execute. LoadedCommand raises a change for Setting,
 * which always reads Global.Setting, so bindings pick up the current global settings.
 */
namespace MelveLor.Command
{
    using System.Linq.Expressions;
    using System.Windows.Input;
    using Selvania.Common;
    using Selvania.Model;

    /// <summary>
    /// 视图模型基类
    /// </summary>
    public class ViewModelBase : PropertyChangedBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ViewModelBase()
        {
            InitCommand();
        }

        /// <summary>
        /// 加载命令
        /// </summary>
        public ICommand LoadedCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected virtual void InitCommand()
        {
            // The lambda calls the virtual LoadedExecute, so a subclass override runs when the
            // view loads.
            LoadedCommand = new DelegateCommand(obj => LoadedExecute(obj));
        }
        /// <summary>
        /// 加载时
        /// </summary>
        protected virtual void LoadedExecute(object obj)
        {
            OnPropertyChanged(q => q.Setting);
        }

        /// <summary>
        /// 设置
        /// </summary>
        public Setting Setting
        {
            get { return Global.Setting; }
        }
    }
}

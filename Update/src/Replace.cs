/*
 * A window that, on load, either restores the program's files from the Backup folder, or backs up
 * the files an update package will replace and then copies the package over them. The file work
 * runs on a thread-pool thread, while UI text and progress go back through DispatcherHelper, with
 * progress merged at application-idle priority. CopyTo runs the asynchronous per-file copies one
 * at a time using the locker field and waits for the last one, so each phase ends before the next
 * starts. Afterwards the button launches MelveLor.exe elevated; it is also launched at once when
 * the needed folder is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Selvania.Common;
using Selvania.Model;

namespace Update {
    /// <summary>
    /// Replace.xaml 的交互逻辑
    /// </summary>
    public partial class Replace : Window {
        /// <summary>
        /// Both folders are relative to the working directory.
        /// </summary>
        private string folder_update = "Update";
        private string folder_backup = "Backup";

        /// <summary>
        /// Taken with Interlocked.Exchange before each file copy and released when that copy
        /// reports completion or failure, so at most one CopyToAsync runs at a time.
        /// </summary>
        private int locker; /// 0: 解锁；1: 上锁
        private bool restore;

        /// <summary>
        /// restore true restores from the backup. false backs up and then updates.
        /// </summary>
        public Replace(bool restore = false) {
            this.InitializeComponent();
            this.restore = restore;
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void Button_Minimized_Click(object sender, RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        ///--------------------------------------------------------------------------------
        private void OnLoaded(object sender, RoutedEventArgs e) {
            /// 还原
            if (restore) {
                this.run_title.Text = "正在还原：";
                // The work goes to the thread pool so that the window can keep rendering and
                // showing progress during the copy.
                ThreadPool.QueueUserWorkItem(Restore);
            } else {
                this.run_title.Text = "正在备份：";
                ThreadPool.QueueUserWorkItem(Backup);
            }
        }

        private void Button_Start_Click(object sender, RoutedEventArgs e) {
            this.Start();
        }

        private void Start() {
            // The runas verb with shell execute asks for elevation. Declining the prompt makes
            // Start throw, and the updater then just closes.
            var process = new Process() {
                EnableRaisingEvents = true,
                StartInfo = new ProcessStartInfo() {
                    FileName = "MelveLor.exe",
                    UseShellExecute = true,
                    Verb = "runas",
                },
            };
            try {
                process.Start();
            } catch (System.ComponentModel.Win32Exception) { }
            this.Close();
        }

        ///--------------------------------------------------------------------------------
        private void Backup(object state) {
            // With no Update folder there is nothing to apply, so the program is started at once.
            // Start is sent to the UI thread because it closes this window.
            if (!Directory.Exists(folder_update)) {
                /// 不存在相关文件
                DispatcherHelper.BeginInvoke(new Action(this.Start));
                return;
            }
            /// 清空备份文件夹
            Directory.CreateDirectory(folder_backup);
            // Clears any earlier backup so that the folder holds only the files this update
            // replaces.
            FileHelper.DeleteFolderFiles(folder_backup);

            var target = new DirectoryInfo(folder_backup);
            var source = new DirectoryInfo(folder_update);
            /// 备份文件: the program's files that the package replaces
            this.CopyTo(source, target, new DirectoryInfo(Environment.CurrentDirectory));
            // CopyTo returns only after its last copy completes, so the backup is finished before
            // any file is overwritten.
            this.Update();
        }

        private void Update() {
            DispatcherHelper.BeginInvoke(new Action(() => {
                this.run_title.Text = "正在复制：";
            }));

            // Package files land at the same relative paths under the working directory,
            // overwriting the current ones.
            var target = new DirectoryInfo(Environment.CurrentDirectory);
            var source = new DirectoryInfo(folder_update);

            /// 更新文件
            this.CopyTo(source, target);

            /// 删除更新文件
            FileHelper.DeleteFolderFiles(folder_update);

            DispatcherHelper.BeginInvoke(new Action(() => {
                this.run_title.Text = "更新完成";
                this.run_path.Text = null;
                this.btn.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Copies each file under s_dir to the same relative path under t_dir, and returns once the
        /// last copy has finished. With o_dir, the file copied is the one at that relative path under
        /// o_dir, where one exists.
        /// </summary>
        private void CopyTo(DirectoryInfo s_dir, DirectoryInfo t_dir, DirectoryInfo o_dir = null) {
            foreach (var fi in s_dir.GetFiles()) {
                // For example, with s_dir C:\App\Update, t_dir C:\App\Backup and o_dir C:\App, the
                // file C:\App\Update\bin\a.dll gives t_file C:\App\Backup\bin\a.dll and o_file
                // C:\App\bin\a.dll.
                var t_file = fi.FullName.Replace(s_dir.FullName, t_dir.FullName);
                var o_file = o_dir == null ? fi : new FileInfo(fi.FullName.Replace(s_dir.FullName, o_dir.FullName));
                // A package file with no counterpart under o_dir is skipped, so nothing is backed
                // up for it. Without o_dir, o_file is the source file itself.
                if (!o_file.Exists) { continue; }
                // Spins until the previous copy has released locker. The exchange tests and takes
                // the lock in one step, so two copies can never both see 0.
                SpinWait.SpinUntil(() => {
                    return Interlocked.Exchange(ref locker, 1) == 0;
                });
                /// 异步递归
                FileHelper.CopyToAsync(o_file, new FileInfo(t_file), (tuple) => {
                    // A failed copy still releases the lock so that the next file and the final
                    // wait don't spin forever. No progress is shown for it.
                    if (tuple.Item1 == false) {
                        Interlocked.Exchange(ref locker, 0);
                        return;
                    }
                    // Exactly 1 is reported only after the last chunk. For example, a 10000-byte
                    // file reports 0.4096, 0.8192 and then 1, and only the last report frees
                    // locker for the next file.
                    if (tuple.Item2 == 1) {
                        Interlocked.Exchange(ref locker, 0);
                    }
                    /// 响应主线程
                    var delegateInfo = new DelegateInfo();
                    // A fixed name makes each new progress update replace any pending one, so the
                    // UI shows only the latest value once it is idle.
                    delegateInfo.Name = "更新进度条";
                    // The text shown is the copied file's full path with the working-directory
                    // prefix cut off.
                    delegateInfo.Args = new object[] { tuple.Item2, o_file.FullName.Substring(Environment.CurrentDirectory.Length) };
                    delegateInfo.Task = new Action<double, string>((val, name) => {
                        this.progress_bar.Value = val;
                        this.run_path.Text = name;
                    });
                    DispatcherHelper.RunWhenApplicationIdle(delegateInfo);
                });
            }
            foreach (var di in s_dir.GetDirectories()) {
                var t_subdir = di.FullName.Replace(s_dir.FullName, t_dir.FullName);
                // The subfolder is created before recursing, since creating the target files needs
                // their folder to exist.
                Directory.CreateDirectory(t_subdir);
                // o_dir descends in step with s_dir so that relative paths keep matching.
                this.CopyTo(di, new DirectoryInfo(t_subdir), o_dir == null ? null : new DirectoryInfo(di.FullName.Replace(s_dir.FullName, o_dir.FullName)));
            }
            // Waits for the last file copy started in this directory. Subdirectory calls have
            // already waited for their own copies.
            SpinWait.SpinUntil(() => Volatile.Read(ref locker) == 0);
        }

        private void Restore(object state) {
            // With no backup there is nothing to restore, so the program is started at once.
            if (!Directory.Exists(folder_backup)) {
                /// 不存在相关文件
                DispatcherHelper.BeginInvoke(new Action(this.Start));
                return;
            }

            var source = new DirectoryInfo(folder_backup);
            var target = new DirectoryInfo(Environment.CurrentDirectory);
            /// 还原文件
            this.CopyTo(source, target);

            // Restoring only copies files and leaves the Backup folder in place.
            DispatcherHelper.BeginInvoke(new Action(() => {
                this.run_title.Text = "还原完成";
                this.run_path.Text = null;
                this.btn.Visibility = Visibility.Visible;
            }));
        }
    }
}

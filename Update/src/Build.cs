using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Xml;

namespace Update {
    /// <summary>
    /// Build.xaml 的交互逻辑
    /// </summary>
    public partial class Build : Window {
        private string folder;
        private string folder_update = "Update";

        private List<string> ignore_files;
        private List<string> ignore_dirs;

        public Build() {
            this.InitializeComponent();
            // Entries are relative to the chosen folder and start with a backslash. A path is
            // skipped only when folder plus entry equals its full path exactly, so matching is
            // case-sensitive and only hits the top level.
            this.ignore_files = new List<string>() { "\\update.xml" };
            this.ignore_dirs = new List<string>() { "\\AppData" };
        }

        private void btn_folder_Click(object sender, RoutedEventArgs e) {
            var dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                this.input_folder.Text = dialog.SelectedPath;
            }
        }

        private void btn_build_Click(object sender, RoutedEventArgs e) {
            if (!Directory.Exists(this.input_folder.Text)) {
                this.txt_tips.Text = "请选择文件夹！";
                return;
            }

            // Stored in a field so that the worker thread and every recursive call read the same
            // prefix.
            this.folder = this.input_folder.Text;
            this.txt_tips.Text = "正在生成文件哈希值...";
            /// 异步操作
            ThreadPool.QueueUserWorkItem((state) => {
                var dic = new Dictionary<string, string>();
                this.BuildPackage(new DirectoryInfo(this.folder), ref dic);
                this.BuildXml(dic);
                // The worker thread cannot touch controls, so the final message goes through the
                // window's dispatcher.
                this.Dispatcher.Invoke(new Action(() => {
                    this.txt_tips.Text = "update.xml文件已生成";
                }));
            });
        }

        /// <summary>
        /// 遍历文件夹生成更新包并记录文件夹下所有文件的哈希值
        /// </summary>
        private void BuildPackage(DirectoryInfo dir, ref Dictionary<string, string> dic) {
            foreach (var fi in dir.GetFiles()) {
                if (!this.ignore_files.Any(q => { return this.folder + q == fi.FullName; })) {
                    // For example, folder C:\App and file C:\App\bin\a.dll give substr
                    // \bin\a.dll.xml, so the copy goes to Update\bin\a.dll.xml and the dictionary
                    // key is that same string.
                    var substr = fi.FullName.Substring(this.folder.Length, fi.FullName.Length - this.folder.Length) + ".xml";
                    /// 生成更新包
                    Directory.CreateDirectory(Path.GetDirectoryName(this.folder_update + substr));
                    // Overwrite is on, so building again replaces the files of an earlier package.
                    File.Copy(fi.FullName, this.folder_update + substr, true);

                    /// 写入xml
                    var hash = FileHelper.GetFileHash(fi);
                    // Each file is visited once, so the relative keys never repeat.
                    dic.Add(substr, hash);
                }
            }
            foreach (var di in dir.GetDirectories()) {
                // An ignored folder is skipped with its whole subtree.
                if (!this.ignore_dirs.Any(q => { return this.folder + q == di.FullName; })) {
                    this.BuildPackage(di, ref dic);
                }
            }
        }

        /// <summary>
        /// 生成对应文件的update.xml
        /// </summary>
        private void BuildXml(Dictionary<string, string> dic) {
            var doc = new XmlDocument();
            var ele = doc.CreateElement("files");
            doc.AppendChild(ele);
            /// 创建内容
            foreach (var item in dic) {
                var item_ele = doc.CreateElement("file");
                item_ele.SetAttribute("path", item.Key);
                item_ele.SetAttribute("hash", item.Value);
                ele.AppendChild(item_ele);
            }
            // Ensures the folder exists even when no file was copied.
            Directory.CreateDirectory(this.folder_update);
            doc.Save("Update\\update.xml");
        }
    }
}

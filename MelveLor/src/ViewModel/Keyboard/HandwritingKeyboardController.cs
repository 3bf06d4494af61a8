/*
 * Backs the handwriting keyboard: Recognize turns WPF ink strokes into candidate words in Words,
 * and WordCommand types a chosen candidate into the focused input and clears the pad. Recognition
 * goes through late-bound COM ink objects created from their ProgIDs. The code therefore also runs
 * where those objects are not registered, and then it offers no candidates.
 */
using Selvania.Common;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using MelveLor.Command;
using MelveLor.View.Keyboard;

namespace MelveLor.ViewModel.Keyboard
{
    /// <summary>
    /// 手写数字键盘
    /// </summary>
    public sealed class HandwritingKeyboardController : ViewModelBase
    {
        /// <summary>
        /// The view this controller drives; WordExecute calls its Reset after a word is picked.
        /// </summary>
        HandwritingKeyboard element;
        /// <summary>
        /// 初始化手写键盘
        /// </summary>
        /// <param name="element">UI元素</param>
        public HandwritingKeyboardController(HandwritingKeyboard element)
        {
            this.element = element;
        }
        /// <summary>
        /// 单词
        /// </summary>
        public ObservableCollection<string> Words { get; } = new ObservableCollection<string>();
        /// <summary>
        /// 单词命令
        /// </summary>
        public ICommand WordCommand { get; private set; }

        protected override void InitCommand()
        {
            base.InitCommand();
            WordCommand = new DelegateCommand(obj => WordExecute(obj));
        }
        /// <summary>
        /// 单词处理
        /// </summary>
        /// <param name="obj"></param>
        private void WordExecute(object obj)
        {
            // Reset runs before the keys are sent, so the pad is cleared for the next word. The
            // command parameter is expected to be the candidate string; anything else arrives as
            // null.
            this.element.Reset();
            SendInputHelper.SendKeys(obj as string);
        }
        /// <summary>
        /// 识别手写，候选词填入 Words：用 Windows 的手写识别（InkObj.dll 的墨迹自动化 COM 类，后期绑定）；
        /// 没有识别器时（如 Mono 下）没有候选词
        /// </summary>
        /// <param name="strokes">手写的笔画</param>
        public void Recognize(StrokeCollection strokes)
        {
            // Cleared first so that an early return or a recognizer failure leaves no candidates
            // from the previous strokes.
            this.Words.Clear();
            Type inkType = Type.GetTypeFromProgID("msinkaut.InkDisp");
            Type contextType = Type.GetTypeFromProgID("msinkaut.InkRecognizerContext");
            // A missing class means the ink automation objects are not registered. With no strokes
            // there is nothing to recognize. In both cases Words stays empty.
            if (inkType == null || contextType == null || strokes.Count == 0)
                return;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // WPF 的笔画存为 ISF（墨迹序列化格式），由 InkDisp 读入
                    strokes.Save(stream);
                    dynamic ink = Activator.CreateInstance(inkType);
                    // Load takes the serialized bytes. ToArray copies the whole stream regardless
                    // of its position after Save.
                    ink.Load(stream.ToArray());
                    dynamic context = Activator.CreateInstance(contextType);
                    // The context recognizes whatever strokes are assigned to it, here every
                    // stroke loaded into the ink object.
                    context.Strokes = ink.Strokes;
                    int status;
                    dynamic result = context.Recognize(out status);
                    if (result == null)
                        return;
                    // The arguments are selection start, selection length (-1 reaches to the end)
                    // and maximum count. This asks for up to ten alternates covering the whole
                    // recognized text, and each one's String becomes a candidate.
                    dynamic alternates = result.AlternatesFromSelection(0, -1, 10);
                    for (int i = 0; i < alternates.Count; i++)
                        this.Words.Add((string)alternates.Item(i).String);
                }
            }
            catch (COMException)
            {
                // 没有当前语言的识别器：没有候选词
            }
        }
    }
}

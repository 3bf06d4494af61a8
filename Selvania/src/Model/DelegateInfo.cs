/*
 * Holds a named delegate and its arguments for DispatcherHelper.RunWhenApplicationIdle, where Name
 * is the merging key and Task is invoked with Args.
 */
using System;

namespace Selvania.Model {
    public class DelegateInfo {
        private string name;
        private Delegate task;
        private object[] args;

        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }

        public Delegate Task {
            get { return this.task; }
            set { this.task = value; }
        }

        /// <summary>
        /// Args must match Task's parameter list in count and type.
        /// </summary>
        public object[] Args {
            get { return this.args; }
            set { this.args = value; }
        }
    }
}

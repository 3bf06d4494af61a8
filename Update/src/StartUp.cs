using System;
using System.Windows;

namespace Update {
    class StartUp {
        [STAThread]
        static void Main(string[] args) {
            // Closing the window ends the process.
            var app = new Application() {
                ShutdownMode = ShutdownMode.OnMainWindowClose
            };

            // "build" opens the package builder, "update" updates; any other start restores from
            // the backup.
            if (args != null && args.Length > 0 && args[0] == "build") {
                app.Run(new Build());
            } else if (args == null || args.Length == 0 || args[0] != "update") {
                app.Run(new Replace(true));
            } else {
                app.Run(new Replace());
            }
        }
    }
}

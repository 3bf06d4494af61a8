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

            // Any start without "update" as the first argument restores from the backup instead of
            // updating.
            if (args == null || args.Length == 0 || args[0] != "update") {
                app.Run(new Replace(true));
            } else {
                app.Run(new Replace());
            }
        }
    }
}

/*
 * Allows one running copy: the first launch runs App, and later launches call its showWindow
 * instead.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace JalteLor
{
    class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceApplicationWrapper()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            this.app = new App();
            this.app.Run();
            // App.Run blocks until the WPF app exits; returning false then skips the base class's
            // form startup.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            this.app.showWindow();
        }
    }
}

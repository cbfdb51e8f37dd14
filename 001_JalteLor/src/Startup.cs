/*
 * Defines an Application subclass whose constructor adds no startup behavior.
 */
using System.Windows;
using JalteLor.Control;


namespace JalteLor
{
    class Startup : Application
    {
        public Startup()
        {
            
        }

    }

}

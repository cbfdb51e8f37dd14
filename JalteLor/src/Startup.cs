/*
 * Declares an Application subclass with no startup logic of its own.
 */
using System.Windows;

namespace JalteLor
{
    class Startup : Application { }
}
